/*
 * Backs a WPF order-list screen for orders whose product channel has type 2. It turns the filter
 * properties into a parameterized Oracle query and runs it on a BackgroundWorker. The rows land in
 * a DataTable, and the count, amount and weight totals are kept in step with that table. The
 * constructor turns permission checks into visibility strings for each button and loads the
 * status, destination and product-channel choice lists. Query is the hub: Add reloads through it,
 * and Update refreshes one row through RefreshSingleLine and queryOrderById. The selection, delete
 * and export commands all read the IsSelected column of the same DataTable, and the server exports
 * save a Base64 file returned by an endpoint.
 */
using Common;
using Common.Export;
using Common.Models;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Service;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using Common.Utils;
using Common.Model;
using System.Text.RegularExpressions;
using System.Text;
using TELREBEX.Base.Include;
using System.IO;
using System.Diagnostics;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// The view binds to the commands, the visibility strings and the filter properties below.
    /// DataTable is the single shared result set: Query fills or extends it, and the selection
    /// commands, Delete and RefreshSingleLine change it in place or replace it. TotalCount,
    /// TotalFee and TotalWeight are recomputed from it after a load and adjusted by hand by the
    /// selection commands.
    /// </summary>
    public class OverseasWarehouseOrderPageViewModel : NotificationObject
    {
        /// <summary>
        /// The string argument picks the load mode in Query: "1" starts a fresh load from the first
        /// block of rows, "2" appends the next block of 5000 rows to the current table, and any
        /// other value reuses the last paging window without clearing the table first.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand<object> CallCommand3 { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand ExportDetailedCommand { get; private set; }
        public DelegateCommand ExportTELREBEXDetailedCommand { get; private set; }
        /// <summary>
        /// Wired to the same Update method as UpdateCommand, so a double click on a grid row opens
        /// the detail window for whatever row is bound to Row at that moment.
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand PrintTelrebexWarehouseReceiptLabelCommand { get; private set; }
        public DelegateCommand PrintTelrebexSquattingLabelCommand { get; private set; }
        public DelegateCommand PrintTelrebexBillCommand { get; private set; }
        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        public DelegateCommand CostInfoCommand { get; private set; }
        public DelegateCommand OrderFeeInfoCommand { get; private set; }
        public DelegateCommand TrackCommand { get; private set; }

        /// <summary>
        /// RemoveSelectedItemCommand and KeepSelectedItemCommand work only on the rows already
        /// loaded into DataTable; they never go back to the database. DesSelectionChangedCommand
        /// reloads the product-channel list for the chosen destination code.
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }

        /// <summary>
        /// Permission checks run once, here, against the current user; changing roles later needs a
        /// new instance before the buttons change. Every button flag starts collapsed and is
        /// switched to visible only when the matching permission text is found. The management and
        /// channel-type flags start visible, and Query can collapse the management flag later.
        /// </summary>
        public OverseasWarehouseOrderPageViewModel()
        {
            // VisibilityModel supplies the strings bound to the buttons' visibility.
            // IsHiddenExportFeeCommand is set to collapsed here and no check in this constructor
            // turns it visible.
            IsHiddenManagermentCommand = VisibilityModel.VISIBLE;
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            IsHiddenDoloadCommand = VisibilityModel.COLLAPSED;
            IsHiddenDoloadBillCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            IsHiddenOrderFeeCommand = VisibilityModel.COLLAPSED;
            IsHiddenOrderCostCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportFeeCommand = VisibilityModel.COLLAPSED;
            IsHiddenOrderTrackCommand = VisibilityModel.COLLAPSED;
            IsHiddenDoloadLabelOrderCommand = VisibilityModel.COLLAPSED;

            // Each permission name is first passed through Language.Get, so HasPermition is
            // checked against the localized text of the key rather than the key itself.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddOrder")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateOrder")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ExportOrder")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DoloadOrder")))
            {
                IsHiddenDoloadCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DoloadOrderBill")))
            {
                IsHiddenDoloadBillCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteOrder")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddCost")))
            {
                IsHiddenOrderCostCommand = VisibilityModel.VISIBLE;
            }
            // The order-fee button appears if the user holds any one of the add, update or query
            // fee permissions; a single match is enough.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee")) ||
                UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee")) ||
                UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryFee")))
            {
                IsHiddenOrderFeeCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DoloadLabelOrder")))
            {
                IsHiddenDoloadLabelOrderCommand = VisibilityModel.VISIBLE;
            }
            // The tracking button follows the same any-of rule over the query, add and update
            // tracking permissions.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryTracking")) ||
                UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking")) ||
                UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateTracking")) ||
                UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryTracking")))
            {
                IsHiddenOrderTrackCommand = VisibilityModel.VISIBLE;
            }
            // Only the commands assigned here are live; a command property left unassigned stays
            // null, and binding a button to it gives no action.
            QueryCommand = new DelegateCommand<string>(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            DeleteCommand = new DelegateCommand(Delete);

            ClientCommand = new DelegateCommand(Client);
            ExportCommand = new DelegateCommand(Export);
            ExportDetailedCommand = new DelegateCommand(ExportDetail);
            MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            SelectDesCommand = new DelegateCommand(SelectDes);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);

            // Optional = true is passed to OrderStatus before ProvideValue builds the status list
            // that Query reads through each entry's IsSelected and Value. A selected entry whose
            // Value is null turns the status filter into "exclude status 70" instead of an IN
            // list.
            OrderStatus orderStatus = new OrderStatus { Optional = true };
            DataStatus = orderStatus.ProvideValue();
            // DataDes and SaveDataDes come from two separate ProvideValue calls. SelectDes always
            // filters from SaveDataDes and assigns a new list to DataDes, so SaveDataDes stays the
            // complete destination list whatever the user types.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();

            //productList
            IList<ExpressModel> productList = new ExpressProduct { Optional = true }.ProvideValue();
            productListToObservableCollection((List<ExpressModel>)productList);

            // The CurrentPage setter only raises a change when the value differs from the stored
            // one, so this first assignment from the default 0 to 1 does notify.
            CurrentPage = 1;

            // The two entries carry only localized names. ExportTelrebexOrderDetail maps the
            // selected name back to an Excel type by comparing it with these same Language.Get
            // strings, so the texts here and there must stay identical.
            List<IntEntry> arr = new List<IntEntry>(){
                    new Common.Models.IntEntry(){Name=Language.Get("Lang.SeaTempalteDownload"),},
                    new Common.Models.IntEntry(){Name=Language.Get("Lang.AirTempalteDownload")}
                };
            DownLoadTemplate = arr;


            List<IntEntry> arrBill = new List<IntEntry>(){
                    new Common.Models.IntEntry(){Name=Language.Get("Lang.SeaTempalteDownload"),},
                    new Common.Models.IntEntry(){Name=Language.Get("Lang.AirTempalteDownload")}
                };
            DownLoadBillTemplate = arrBill;
        }


        /// <summary>
        /// 切换搜索类别
        /// </summary>
        private string _selectionFormat;
        /// <summary>
        /// Plain bound property with change notification; nothing else shown here reads it.
        /// </summary>
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");

            }
        }
        /// <summary>
        /// Starts at 5000 and becomes the first paging window in Query("1"). Query("2") always
        /// advances by a fixed 5000, not by this value, so changing PageCount alone changes only
        /// the first block.
        /// </summary>
        private int _pageCount = 5000;
        public int PageCount
        {
            get
            {
                return _pageCount;
            }

            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }


        /// <summary>
        /// Visibility string for the product-channel-type control; the constructor sets it visible
        /// and nothing shown here changes it.
        /// </summary>
        private string _isHiddenProductChannelTypeCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenProductChannelTypeCommand
        {
            get
            {
                return _isHiddenProductChannelTypeCommand;
            }
            set
            {
                _isHiddenProductChannelTypeCommand = value;
                RaisePropertyChanged("IsHiddenProductChannelTypeCommand");
            }
        }
        private int? _productChannelType;
        /// <summary>
        /// Plain bound property with change notification; Query does not read it.
        /// </summary>
        public int? ProductChannelType
        {
            get
            {
                return _productChannelType;
            }
            set
            {
                _productChannelType = value;
                RaisePropertyChanged("ProductChannelType");
            }
        }


        /// <summary>
        /// Starts visible in the constructor. Query collapses it when the user holds the "Q_Order"
        /// permission, the same case in which results are limited to the user's own manager name.
        /// </summary>
        private string _sHiddenManagermentCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenManagermentCommand
        {
            get
            {
                return _sHiddenManagermentCommand;
            }
            set
            {
                _sHiddenManagermentCommand = value;
                RaisePropertyChanged("IsHiddenManagermentCommand");
            }
        }

        private string _managerment;
        /// <summary>
        /// When it is set to something other than blank or the localized "Lang.None" text, Query
        /// adds an O.MANAGER_NAME = ? clause with this exact value.
        /// </summary>
        public string Managerment
        {
            get
            {
                return _managerment;
            }
            set
            {
                _managerment = value;
                RaisePropertyChanged("Managerment");
            }
        }

        /// <summary>
        /// Holds the localized name of the chosen template, not an index. ExportTelrebexOrderDetail
        /// turns it into Excel type 1 (sea) or 2 (air), and any other text gives a null type.
        /// </summary>
        private string _selectedDownLoadTemplate;
        /// <summary>
        /// 已选中的下载订单模版
        /// </summary>
        public string SelectedDownLoadTemplate
        {
            get
            {
                return _selectedDownLoadTemplate;
            }
            set
            {
                _selectedDownLoadTemplate = value;
                RaisePropertyChanged("SelectedDownLoadTemplate");
            }
        }

        private IList<IntEntry> _downLoadTemplate;
        /// <summary>
        /// 下載訂單模版
        /// </summary>
        public IList<IntEntry> DownLoadTemplate
        {
            get
            {
                return _downLoadTemplate;
            }
            set
            {
                _downLoadTemplate = value;
                RaisePropertyChanged("DownLoadTemplate");
            }
        }

        private IList<IntEntry> _downLoadBillTemplate;

        /// <summary>
        /// 下載Bill
        /// </summary>
        public IList<IntEntry> DownLoadBillTemplate
        {
            get
            {
                return _downLoadBillTemplate;
            }
            set
            {
                _downLoadBillTemplate = value;
                RaisePropertyChanged("DownLoadBillTemplate");
            }
        }

        private string _isHiddenOrderTrackCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenOrderTrackCommand
        {
            get
            {
                return _isHiddenOrderTrackCommand;
            }
            set
            {
                _isHiddenOrderTrackCommand = value;
                RaisePropertyChanged("IsHiddenOrderTrackCommand");
            }
        }
        private string _isHiddenExportFeeCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenExportFeeCommand
        {
            get
            {
                return _isHiddenExportFeeCommand;
            }
            set
            {
                _isHiddenExportFeeCommand = value;
                RaisePropertyChanged("IsHiddenExportFeeCommand");
            }
        }
        private string _isHiddenDoloadLabelOrderCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenDoloadLabelOrderCommand
        {
            get
            {
                return _isHiddenDoloadLabelOrderCommand;
            }
            set
            {
                _isHiddenDoloadLabelOrderCommand = value;
                RaisePropertyChanged("IsHiddenDoloadLabelOrderCommand");
            }
        }
        private string _isHiddenOrderFeeCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenOrderFeeCommand
        {
            get
            {
                return _isHiddenOrderFeeCommand;
            }
            set
            {
                _isHiddenOrderFeeCommand = value;
                RaisePropertyChanged("IsHiddenOrderFeeCommand");
            }
        }
        private string _isHiddenOrderCostCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenOrderCostCommand
        {
            get
            {
                return _isHiddenOrderCostCommand;
            }
            set
            {
                _isHiddenOrderCostCommand = value;
                RaisePropertyChanged("IsHiddenOrderCostCommand");
            }
        }
        private string _isHiddenAddCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenAddCommand
        {
            get
            {
                return _isHiddenAddCommand;
            }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }

        private string _isHiddenUpdateCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get
            {
                return _isHiddenUpdateCommand;
            }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        private string _isHiddenExportCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenExportCommand
        {
            get
            {
                return _isHiddenExportCommand;
            }
            set
            {
                _isHiddenExportCommand = value;
                RaisePropertyChanged("IsHiddenExportCommand");
            }
        }

        private string _isHiddenDoloadCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenDoloadCommand
        {
            get
            {
                return _isHiddenDoloadCommand;
            }
            set
            {
                _isHiddenDoloadCommand = value;
                RaisePropertyChanged("IsHiddenDoloadCommand");
            }
        }

        private string _isHiddenDoloadBillCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenDoloadBillCommand
        {
            get
            {
                return _isHiddenDoloadBillCommand;
            }
            set
            {
                _isHiddenDoloadBillCommand = value;
                RaisePropertyChanged("IsHiddenDoloadBillCommand");
            }
        }

        private string _isHiddenDeleteCommand;
        /// <summary>
        /// 权限
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get
            {
                return _isHiddenDeleteCommand;
            }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        private bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// Backing fields for the filter and grid properties below. Among the filter inputs, Query
        /// reads ClientId and ClientName, Number and NumberType, DesCode, DeliveryType and the four
        /// check-in and check-out dates.
        /// </summary>
        private int? _clientId;
        private string _clientName;
        private string _waybillNumber;
        private string _referenceNo;
        private string _des;
        private int? _state;
        private DateTime? _checkInBeginDate;
        private DateTime? _checkInEndDate;
        private DateTime? _checkOutBeginDate;
        private DateTime? _checkOutEndDate;
        private int? _goodsType;
        private int? _orderStatus;
        private System.Data.DataTable _dataTable;
        private DataRowView _row;
        private bool? _isReadOnlyTextBox;
        private int _numberType;
        public string _number;
        private ObservableCollection<ExpressModel> _dataExpressModel;
        private IList<IntEntry> _dataStatus;
        private IList<DestinationModel> _dataDes;
        private bool _isDropDownOpen;
        private IList<DestinationModel> _saveDataDes;
        private int? _deliveryType;

        /// <summary>
        /// Set by the Client picker. Query only filters by client when ClientId is above zero, and
        /// then it matches on ClientName, not on the id.
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }
        public string ReferenceNo
        {
            get { return _referenceNo; }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }
        /// <summary>
        /// Free text typed into the destination box. SelectDes uses it to narrow the drop-down
        /// list; the query filter itself uses DesCode.
        /// </summary>
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }
        public int? State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        /// <summary>
        /// The four date bounds are inclusive and compare only the date part. Query formats each
        /// one with the invariant culture as "yyyy-MM-dd HH:mm:ss" and applies trunc to the stored
        /// column, so a time of day on these values has no effect.
        /// </summary>
        public DateTime? CheckInBeginDate
        {
            get { return _checkInBeginDate; }
            set
            {
                _checkInBeginDate = value;
                RaisePropertyChanged("CheckInBeginDate");
            }
        }
        public DateTime? CheckInEndDate
        {
            get { return _checkInEndDate; }
            set
            {
                _checkInEndDate = value;
                RaisePropertyChanged("CheckInEndDate");
            }
        }
        public DateTime? CheckOutBeginDate
        {
            get { return _checkOutBeginDate; }
            set
            {
                _checkOutBeginDate = value;
                RaisePropertyChanged("CheckOutBeginDate");
            }
        }
        public DateTime? CheckOutEndDate
        {
            get { return _checkOutEndDate; }
            set
            {
                _checkOutEndDate = value;
                RaisePropertyChanged("CheckOutEndDate");
            }
        }
        public int? GoodsType
        {
            get { return _goodsType; }
            set
            {
                _goodsType = value;
                RaisePropertyChanged("GoodsType");
            }
        }
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                RaisePropertyChanged("OrderStatus");
            }
        }
        /// <summary>
        /// The grid's row source. Query replaces or extends it, KeepSelectedItem swaps in a new
        /// table, and RemoveSelectedItem, Delete and RefreshSingleLine change rows in place. Each
        /// row needs an IsSelected column readable by bool.Parse, plus ID, TOTAL_AMOUNT and
        /// ACTUAL_WEIGHT.
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// The currently focused grid row. Update takes the order ID from it and shows a message
        /// instead when it is null.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        public bool? IsReadOnlyTextBox
        {
            get { return _isReadOnlyTextBox; }
            set
            {
                _isReadOnlyTextBox = value;
                RaisePropertyChanged("IsReadOnlyTextBox");
            }
        }

        /// <summary>
        /// Chooses which number column Query searches: 0 waybill, 1 tracking, 2 any of six columns,
        /// 3 reference, 4 telrebex number, 5 lading, 6 container. Any other value adds no number
        /// clause even when Number has text.
        /// </summary>
        public int NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                RaisePropertyChanged("NumberType");
            }
        }

        /// <summary>
        /// May hold several numbers separated by any whitespace, including new lines. Query splits
        /// it into a list and searches for every entry at once.
        /// </summary>
        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// The product-channel choices with their IsSelected flags. Query filters by the codes of
        /// the selected entries, and DesSelectionChanged replaces the whole collection when the
        /// destination changes.
        /// </summary>
        public ObservableCollection<ExpressModel> DataExpressModel
        {
            get { return _dataExpressModel; }
            set
            {
                _dataExpressModel = value;
                RaisePropertyChanged("DataExpressModel");
            }
        }
        public IList<IntEntry> DataStatus
        {
            get
            {
                return _dataStatus;
            }
            set
            {
                _dataStatus = value;
                this.RaisePropertyChanged("dataStatus");
            }
        }

        /// <summary>
        /// The filtered destination list shown in the drop-down; it is always either SaveDataDes
        /// itself or a filtered copy of it.
        /// </summary>
        public IList<DestinationModel> DataDes
        {
            get
            {
                return _dataDes;
            }
            set
            {
                _dataDes = value;
                this.RaisePropertyChanged("DataDes");
            }
        }

        /// <summary>
        /// SelectDes sets this to true after each filter so the drop-down opens on the narrowed
        /// list.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }

        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }
        /// <summary>
        /// When it is not null, Query adds an exact o.DELIVERY_TYPE = ? match.
        /// </summary>
        public int? DeliveryType
        {
            get { return _deliveryType; }
            set
            {
                _deliveryType = value;
                RaisePropertyChanged("DeliveryType");
            }

        }
        private int _pageSize;
        /// <summary>
        /// PageSize, CurrentPage, TotalPage and TotalCount raise a change only when the new value
        /// differs, so setting the same number twice notifies once.
        /// </summary>
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }
        private int _currentPage;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    this.RaisePropertyChanged("CurrentPage");
                }

            }
        }
        private int _totalPage;
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    this.RaisePropertyChanged("TotalPage");
                }

            }
        }
        private int _totalCount;
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    this.RaisePropertyChanged("TotalCount");
                }

            }
        }

        /// <summary>
        /// The total is nullable and is built with lifted decimal arithmetic. One null operand in a
        /// later subtraction or addition turns the whole total into null until Query recomputes it.
        /// </summary>
        private decimal? _totalWeight;
        public decimal? TotalWeight
        {
            get
            {
                return _totalWeight;
            }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    RaisePropertyChanged("TotalWeight");
                }
            }
        }

        private decimal? _totalFee;
        public decimal? TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                if (_totalFee != value)
                {
                    _totalFee = value;
                    RaisePropertyChanged("TotalFee");
                }
            }
        }
        private string _desCode;
        /// <summary>
        /// The selected destination code. Query filters o.des by it exactly, and
        /// DesSelectionChanged uses it to limit the product channels to those linked to that
        /// country code.
        /// </summary>
        public string DesCode
        {
            get { return _desCode; }
            set
            {
                if (_desCode != value)
                {
                    _desCode = value;
                    this.RaisePropertyChanged("DesCode");
                }
            }
        }
        # region 通知

        /// <summary>
        /// Drops the checked rows from the loaded table without touching the database. It subtracts
        /// each row's amount and weight from the running totals and the row count. For example,
        /// totals 100 and 20 with a checked row of 30 and 5 become 70 and 15. A null table is a
        /// no-op.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                // ToList is taken before any removal, so deleting rows inside the loop does not
                // change the sequence being enumerated. bool.Parse throws when an IsSelected value
                // is not "True" or "False", and the catch below shows that message.
                List<System.Data.DataRow> rowList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (DataRow item in rowList)
                {
                    // The value goes through ToString and Converter into a decimal?. A null total
                    // or a value that converts to null makes the result null under lifted
                    // arithmetic.
                    TotalFee = TotalFee - Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString()); ;
                    TotalWeight = TotalWeight - Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                    DataTable.Rows.Remove(item);

                }
                // TotalCount is reduced by the number of removed rows rather than being recounted
                // from the table.
                TotalCount -= rowList.Count();

            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// The opposite of RemoveSelectedItem: only the checked rows stay. It builds a new table of
        /// them and recomputes the totals from zero over just those rows, so with checked rows of
        /// 30 and 12 in amount, TotalFee becomes 42.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                List<System.Data.DataRow> rowList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable remainDataTable = new DataTable();

                // Clone copies only the schema, so the new table starts empty. The new DataTable
                // object created on the line above is discarded at once.
                remainDataTable = DataTable.Clone();
                TotalFee = 0;
                TotalWeight = 0;
                foreach (DataRow item in rowList)
                {
                    // Adding the ItemArray creates a new row with the same values in the cloned
                    // table; a DataRow that belongs to one table cannot be added to another.
                    remainDataTable.Rows.Add(item.ItemArray);

                    TotalFee = TotalFee + Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString()); ;
                    TotalWeight = TotalWeight + Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());

                }

                // Assigning a new table through the property raises DataTable changed, so the grid
                // rebinds to the kept rows only.
                DataTable = remainDataTable;

                TotalCount = rowList.Count();

            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Narrows the destination drop-down as the user types. Blank input restores the full
        /// SaveDataDes list. Other input is matched against the Chinese name or against the code
        /// and English name, depending on the characters typed. The drop-down is then opened in
        /// both cases.
        /// </summary>
        private void SelectDes()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;

                }
                else
                {
                    // The loop reassigns DataDes for every character, so the last character
                    // decides which match is used. For example, "中A" ends with 'A' and is matched
                    // by code and English name.
                    char[] cArr = Des.ToCharArray();
                    for (int i = 0; i < cArr.Length; i++)
                    {
                        // Characters from U+4E00 to U+9FBB fall in the CJK unified ideographs
                        // block; when one is found, DataDes is filtered by a case-sensitive
                        // Contains on Cname.
                        if (cArr[i] >= 0x4E00 && cArr[i] <= 0x9FBB)
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            // Entries with an empty Code are left out. The code is compared with
                            // the upper-cased, trimmed input, and the English name with the
                            // trimmed input as typed. For example, "us" matches code "US" but only
                            // English names containing lower-case "us".
                            DataDes = SaveDataDes.Where(p => !string.IsNullOrEmpty(p.Code) && (p.Code.Contains(Des.ToUpper().Trim()) || p.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);


            }
        }
        #endregion
        #region 自定义命令
        /// <summary>
        /// 查询
        /// </summary>
        public void Query(string type)
        {
            // Builds the WHERE text and its positional parameter list side by side, then runs the
            // query on a BackgroundWorker and merges the result into DataTable on completion.
            // Every "?" in Builder must line up with one entry in parameters in the same order, so
            // a new clause has to add its value at the same point where it appends its
            // placeholder. Errors while building the query are shown in a message box.
            try
            {
                List<Object> parameters = new List<object>();
                string Builder = "";
                // Users with "Q_Order" see only rows whose client manager_name equals the
                // logged-in name from the application properties. That clause also counts as a
                // user filter, so the 30-day default below never applies to them.
                if (UserPermition.HasPermition("Q_Order"))
                {
                    IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
                    parameters.Add(System.Windows.Application.Current.Properties["Name"].ToString());
                    Builder += " and ( c.manager_name = ? )";
                }
                // Always added, so every result is limited to product channels of type 2; the
                // default-range check below strips this exact text before testing for other
                // filters.
                Builder += " and ( PC.TYPE = 2 )";
                List<string> express;
                // Filters by the codes of the checked product channels. When nothing is checked,
                // or when any checked entry has a null code, no channel clause is added at all.
                // Each code adds one "?" and one parameter, so three checked channels give "in
                // (?,?,?)" with the Substring dropping the leading comma.
                if (DataExpressModel != null)
                {
                    express = DataExpressModel.Where(i => i.IsSelected).Select(i => i.Code).ToList();
                    if (express.Count > 0 && !express.Contains(null))
                    {
                        string ExpressString = "";
                        foreach (var par in express)
                        {
                            parameters.Add(par);
                            ExpressString += ",?";
                        }
                        Builder += string.Format("and o.express_model_code in ({0}) ", ExpressString.Substring(1));
                    }
                }

                // Splits Number on runs of whitespace and keeps only the non-empty trimmed parts.
                // For example, " A1  B2\nC3 " becomes A1, B2 and C3.
                List<string> NumberList = new List<string>();
                string Numberstr;
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    foreach (string i in Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!i.ToString().Trim().Equals(""))
                        {
                            Numberstr = i.ToString().Trim();
                            NumberList.Add(Numberstr);
                        }
                    }
                }
                // Mode 2 ORs one SqlUtils.getOracleSQLLike fragment per column across six columns.
                // Each call is given the same parameters list, so the fragments are placed in the
                // format string in the same order as those calls.
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0} or  {1}  or  {2} or {3} or {4} or {5}) ", SqlUtils.getOracleSQLLike(NumberList, "o.waybill_num", parameters), SqlUtils.getOracleSQLLike(NumberList, "o.tracking_Num", parameters), SqlUtils.getOracleSQLLike(NumberList, "o.refer_num", parameters), SqlUtils.getOracleSQLLike(NumberList, "o.telrebex_num", parameters), SqlUtils.getOracleSQLLike(NumberList, "OT.LADING_NUM", parameters), SqlUtils.getOracleSQLLike(NumberList, "OT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0})", SqlUtils.getOracleSQLLike(NumberList, "o.waybill_num", parameters));
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0}) ", SqlUtils.getOracleSQLLike(NumberList, "o.tracking_Num", parameters));
                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0})", SqlUtils.getOracleSQLLike(NumberList, "o.refer_num", parameters));
                    }
                }
                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0})", SqlUtils.getOracleSQLLike(NumberList, "o.telrebex_num", parameters));
                    }
                }
                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0})", SqlUtils.getOracleSQLLike(NumberList, "OT.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        Builder += string.Format("and ({0})", SqlUtils.getOracleSQLLike(NumberList, "OT.CONTAINER_NUM", parameters));
                    }
                }
                // The client filter uses the display name as a case-insensitive prefix match
                // through upper and "? || '%'". For example, picking client "Acme" also returns
                // rows of "Acme Trading".
                if (ClientId != null && ClientId > 0)
                {
                    parameters.Add(ClientName);
                    Builder += " and upper(c.name) like upper( ? ||'%') ";
                }
                if (!string.IsNullOrEmpty(DesCode))
                {
                    parameters.Add(DesCode);
                    Builder += " and o.des=?  ";

                }

                if (DeliveryType != null)
                {
                    parameters.Add(DeliveryType);
                    Builder += "  and o.DELIVERY_TYPE = ? ";
                }


                // Skipped when the text equals the localized "Lang.None" entry, so that choice
                // means no manager filter rather than a manager with that name.
                if (!string.IsNullOrWhiteSpace(Managerment) && Managerment != Language.Get("Lang.None"))
                {
                    parameters.Add(Managerment);
                    Builder += "  AND O.MANAGER_NAME = ?";
                }

                // Has three outcomes when DataStatus exists. Real values selected give "o.status
                // in (...)". A selected entry with a null Value, or no selection at all, gives
                // "o.status != 70". A null DataStatus adds no status clause.
                if (DataStatus != null)
                {
                    List<int?> status = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();

                    if (status.Count > 0)
                    {
                        if (!status.Contains(null))
                        {
                            string statusStr = "";
                            foreach (var par in status)
                            {
                                parameters.Add(par);
                                statusStr += ",?";
                            }
                            // The IN clause is only appended when the placeholder text does not
                            // contain the localized "Lang.None" string; the parameters for the
                            // statuses are added either way.
                            if (!statusStr.Contains(Language.Get("Lang.None")))
                            {
                                Builder += string.Format(" and o.status in ({0}) ", statusStr.Substring(1));
                            }
                        }
                        else
                        {
                            // Status 70 is left out whenever no specific status list is applied,
                            // so rows with that status appear only when 70 is chosen explicitly.
                            Builder += string.Format(" and o.status != 70 ");

                        }

                    }
                    else
                    {
                        Builder += string.Format(" and o.status != 70 ");

                    }
                }
                // Each bound adds its parameter right after its own placeholder, keeping the
                // positional order. The lower and upper bounds both include the boundary day
                // because trunc removes the stored time before comparing.
                if (CheckInBeginDate != null)
                {
                    string checkInBegin = CheckInBeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(checkInBegin);
                    Builder += "and trunc(o.STORAGE_DATE) >= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";
                }
                if (CheckInEndDate != null)
                {
                    string checkInEnd = CheckInEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(checkInEnd);
                    Builder += " and trunc(o.STORAGE_DATE) <= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";


                }
                if (CheckOutBeginDate != null)
                {
                    string checkOutBegin = CheckOutBeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(checkOutBegin);
                    Builder += " and trunc(o.out_date) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";

                }
                if (CheckOutEndDate != null)
                {
                    string checkOutEnd = CheckOutEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(checkOutEnd);
                    Builder += " and trunc(o.out_date) <= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";

                }

                // When only the fixed channel-type clause and the status != 70 clause are present,
                // rows are limited to those created in the last 30 days. For example, an empty
                // form with nothing checked gives an empty string after both Replace calls, so the
                // default range is added. Any other filter, even one date, disables it.
                if (Builder.Replace(" and ( PC.TYPE = 2 )", "").Replace(" and o.status != 70 ", "") == "")
                {
                    Builder += string.Format(" AND TRUNC(o.CREATE_DATE)>SYSDATE-30 ");
                }




                // A fresh load sets the paging window to RowsStart = PageCount (5000 by default)
                // and RowsEnd = 0 on the shared PageArgument.
                if (type == "1")
                {
                    PageArgument.RowsStart = this.PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Moves the window forward by one block. After Query("1") the window is 5000 and
                // 0; one Query("2") makes it 10000 and 5000, and a second makes it 15000 and
                // 10000.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }
                // Builder is placed after "WHERE 1=1", so every clause can begin with "and". The
                // joins sum paid fees and costs per order. NO_PAYMENT_FEE and GROSS_PROFIT use NVL
                // only on the order amount, so an order with no paid-fee or cost rows gets null in
                // those columns. IS_MY_CREATED is '1' when the client name equals the creating
                // user.
                string Sql = string.Format(@"SELECT
                                                           
                                                              O.ID,
                                                              o.CHECK_IN_SITE as SITE_NAME,
                                                              O.CLIENT_ID,
                                                              O.DEPARTURE,
                                                              O.REFER_NUM,
                                                              O.TELREBEX_WAREHOUSING_CODE,
                                                              w.name,
                                                              O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE,
                                                              PC.NAME AS PRODUCT_CHANNEL_NAME,
                                                              O.SENDER_NAME,
                                                              O.SENDER_ADDR,
                                                              O.SENDER_EMAIL,
                                                              O.SENDER_PHONE,
                                                              O.SENDER_UNIT,
                                                              CCC.NAME AS DES,
                                                              O.PIECES,
                                                              O.ACTUAL_PIECES,
                                                              p.weight,
                                                              O.ACTUAL_WEIGHT,
                                                                o.SCALE_WEIGHT,
                                                              O.VOLUMETRIC_WEIGHT,
                                                              O.LENGTH,
                                                              O.WIDTH,
                                                              O.HEIGHT,
                                                              O.ACTUAL_LENGTH,
                                                              O.ACTUAL_WIDTH,
                                                              O.ACTUAL_HEIGHT,
                                                              O.VOLUME,
                                                              O.ACTUAL_VOLUME,
                                                              O.TOTAL_AMOUNT,
                                                              O.IS_TAX,
                                                              O.IS_CUSTOMS,
                                                              O.IS_PUBLISH,
                                                              O.CUSTOMS_NUM,
                                                              O.RECEIVER_NAME,
                                                              O.RECEIVER_UNIT,
                                                              O.RECEIVER_ADDR,
                                                              O.RECEIVER_CITY,
                                                              O.RECEIVER_POSTCODE,
                                                              O.RECEIVER_PROVINCE,
                                                              O.RECEIVER_PHONE,
                                                              O.RECEIVER_EMAIL,
                                                              O.CREATE_USER,
                                                              O.CREATE_DATE,
                                                              O.MODIFY_USER,
                                                              O.MODIFY_DATE,
                                                              O.STATUS,
                                                              O.MEMO,
                                                              O.VOLUMETRIC_WEIGHT_DESCRIPTION,
                                                              NVL(O.UNIT_PRICE,0.00) AS UNIT_PRICE,
                                                              O.WAYBILL_NUM,
                                                              O.TRACKING_NUM,
                                                              O.DES_TYPE,
                                                              O.TERMS,
                                                              O.ITEM_TYPE,
                                                              O.SPECIAL_GOODS,
                                                              O.OUT_DATE,
                                                              O.IS_PICK_UP,
                                                              O.STORAGE_DATE,
                                                              O.OPER_MEMO,
                                                              O.TELREBEX_NUM,
                                                              O.RESERVATION_NUM,
                                                              O.DELIVERY_TYPE,
                                                              C.NAME AS CLIENT_NAME,
                                                                
                                                              O.MANAGER_NAME,
                                                              C.AUTH_ID,
                                                              O.SERVICE_PROVIDER AS SERVICE_PROVIDER_NAME,
                                                              O.POD,
                                                              O.DELIVERY_EXPRESS,
                                                              OT.ID AS ORDER_TRACKING_ID,
                                                              OT.LADING_NUM,
                                                              OT.CONTAINER_NUM,
                                                              OT.ETD, OT.ETA,
                                                              OT.TWO_ETD,
                                                              OT.TWO_ETA,
                                                              OT.TWO_CARRIER,
                                                              OT.PICKUP_DATE,
                                                              OT.DEMOLITION_DATE,
                                                              OT.DELIVERY_DATE,
                                                              OT.CHECK_LINK,
                                                              OT.VESSEL,
                                                              OT.VOYAGE,
                                                             
                                                              OT.MEMO AS ORDER_TRACKING_MEMO,
                                                              CC.TOTAL_AMOUNT AS TOTAL_COST,
                                                              OFF.TOTAL_IS_PAYMENT_FEE AS TOTAL_PAYMENT_FEE,
                                                              (NVL(O.TOTAL_AMOUNT,0.00)-OFF.TOTAL_IS_PAYMENT_FEE) AS NO_PAYMENT_FEE,
                                                              (NVL(O.TOTAL_AMOUNT,0.00)-CC.TOTAL_AMOUNT) AS GROSS_PROFIT
                                                             ,(CASE C.NAME WHEN O.CREATE_USER THEN '1' ELSE '0' END ) AS IS_MY_CREATED
                                                            FROM
                                                              T_ORDER O
                                                                left join (select t.name,t.code from t_warehouse t) w on o.telrebex_warehousing_code=w.code
                                                                LEFT JOIN T_CLIENT C ON C.ID=O.CLIENT_ID
                                                                left join (
                                                              SELECT order_id,sum(weight) weight  FROM t_packing_list_pre where status=1  group by order_id
                                                                ) p on o.id=p.order_id
                                                                LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE=O.EXPRESS_MODEL_CODE
                                                                LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID
                                                                LEFT JOIN (SELECT C.CODE,MIN(C.CNAME) AS NAME,COUNT(*) FROM T_COUNTRY C
                                                                    GROUP BY C.CODE HAVING COUNT(*)>=1) CCC ON CCC.CODE =O.DES
                                                                LEFT JOIN (SELECT SUM(NVL(AMOUNT,0.00)) AS TOTAL_IS_PAYMENT_FEE,
                                                                                  ORDER_ID
                                                                FROM T_ORDER_FEE
                                                                WHERE IS_PAYMENT = 1 GROUP BY ORDER_ID)
                                                                  OFF ON OFF.ORDER_ID = O.ID
                                                                LEFT JOIN  (SELECT NVL(SUM(C.AMOUNT),0.00) AS TOTAL_AMOUNT,C.ORDER_ID FROM T_COST C GROUP BY C.ORDER_ID ) CC ON CC.ORDER_ID=O.ID
                                                            WHERE 1=1 {0}
                                                            ", Builder);
                // The SQL already holds Builder, and it is formatted once more before
                // SqlUtils.ConvertSql receives it along with the current RowsStart and RowsEnd.
                string QuerySql = SqlUtils.ConvertSql(string.Format(Sql, Builder), PageArgument.RowsStart, PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // A fresh load empties the current table before the background query
                        // starts, so the grid shows no rows while loading.
                        DataTable?.Clear();
                    }
                    // DoWork runs off the UI thread and hands the loaded table back through
                    // e.Result. RunWorkerCompleted is raised back on the thread that called
                    // RunWorkerAsync, which is where DataTable and the totals are updated.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var Data = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                            e.Result = Data;
                        }
                        catch (Exception ex)
                        {
                            // A failed query is caught and shown here, so e.Result stays null. The
                            // completed handler then leaves the table and totals as they were and
                            // only clears IsLoading.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        var Data = (System.Data.DataTable)e.Result;

                        if (Data != null)
                        {
                            // A fresh load, or the first load when no table exists yet, replaces
                            // the table. An append ("2") copies each new row's values into the
                            // existing table, so its columns must match the query's.
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = Data;

                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in Data.Rows)
                                {
                                    DataTable.Rows.Add(dr.ItemArray);

                                }
                            }
                            // The totals are recomputed from every row now in the table. The
                            // "true" filter makes Compute include all rows, so after an append
                            // they cover both blocks.
                            TotalCount = DataTable.Rows.Count;

                            TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 客户
        /// </summary>
        public void Client()
        {
            // The cast of ShowDialog's bool? throws when it returns null. Only an accepted dialog
            // changes the client, and both the id and the name are taken from the window.
            ClientSelectWindow win = new ClientSelectWindow();
            if ((bool)win.ShowDialog())
            {
                ClientId = Converter.Convert<int?>(win.ClientId);
                ClientName = win.ClientName;
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
            try
            {
                // A null Id opens the detail window for a new order. When it is accepted, the
                // whole list reloads from the first block with Query("1") rather than inserting
                // one row.
                OverseasWarehouseOrderDetailWindow win = new OverseasWarehouseOrderDetailWindow();
                ((OverseasWarehouseOrderDetailWindowViewModel)win.DataContext).Id = null;
                if ((bool)win.ShowDialog())
                {
                    Query("1");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 跟进
        /// </summary>
        public void Update()
        {
            try
            {
                // Edits the order in Row. When the dialog is accepted, only that order's row is
                // refreshed in place through RefreshSingleLine, so the rest of the table, its
                // order and the totals are not reloaded.
                int? id = null;
                if (Row != null)
                {
                    id = Converter.Convert<int?>(Row["ID"]);
                    OverseasWarehouseOrderDetailWindow win = new OverseasWarehouseOrderDetailWindow();
                    ((OverseasWarehouseOrderDetailWindowViewModel)win.DataContext).Id = id == null ? null : (long?)id;
                    if ((bool)win.ShowDialog())
                    {
                        List<long?> orderIds = new List<long?>();
                        orderIds.Add(Converter.Convert<long?>(id));
                        RefreshSingleLine(orderIds);
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            try
            {
                // Takes the IDs of the checked rows; a null DataTable throws here and the catch
                // shows the message. Nothing is posted when no row is checked or the user cancels
                // the confirmation.
                List<string> SelectedIdList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (SelectedIdList.Count > 0)
                {
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<long> ids = new List<long>();

                        foreach (var item in SelectedIdList)
                        {
                            ids.Add(long.Parse(item.ToString()));
                        }

                        // The IDs are sent as a JSON array of numbers; long.Parse throws on any ID
                        // text that is not an integer, and the catch shows it.
                        string json = JsonConvert.SerializeObject(ids);

                        // The timeout argument is 5 * 6 * 10000 = 300000, the same value the
                        // export calls use; success is recognized only by the exact status text
                        // "success".
                        Common.Result<int?> result = DataRequest.Post<int?>("/order/deleteOfStatusById", json, 5 * 6 * 10000);
                        if (result.Status == "success")
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            // On success, rows whose ID is in the deleted list are collected first
                            // and removed afterwards, because removing rows while enumerating Rows
                            // would break the enumeration. TotalCount, TotalFee and TotalWeight
                            // are not changed here.
                            List<DataRow> deleteRow = new List<DataRow>();
                            foreach (DataRow row in DataTable.Rows)
                            {
                                long? tempId = Converter.Convert<long?>(row["ID"]);

                                foreach (long temp in ids)
                                {
                                    if (tempId != null && temp == tempId)
                                    {
                                        deleteRow.Add(row);
                                    }
                                }
                            }
                            foreach (var item in deleteRow)
                            {
                                DataTable.Rows.Remove(item);
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            // Exports what is already loaded, with no new query. It needs a table with at least
            // one column, and it passes the table and a fixed list of header-to-column pairs to a
            // separate export window.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OperationSite"), "SITE_NAME"));
            // Status is the only column with a converter; ResourceUtils.Status turns the stored
            // status value into its display text under the "Order" group.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderStatus"), "STATUS",
            new ExcelGridConverter((value) => { return ResourceUtils.Status("Order", value); })));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.StartStation"), "DEPARTURE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TelrebexDepot"), "TELREBEX_WAREHOUSING_CODE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "PRODUCT_CHANNEL_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SenderName"), "SENDER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.rSenderAddr"), "SENDER_ADDR"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SenderEmail"), "SENDER_EMAIL"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SenderPhone"), "SENDER_PHONE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.rSenderUnit"), "SENDER_UNIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PrePieces"), "PIECES"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealPieces"), "ACTUAL_PIECES"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Money"), "TOTAL_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverName"), "RECEIVER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverUnit"), "RECEIVER_UNIT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverAddr"), "RECEIVER_ADDR"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverCity"), "RECEIVER_CITY"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverPostcode"), "RECEIVER_POSTCODE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverProvince"), "RECEIVER_PROVINCE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverPhone"), "RECEIVER_PHONE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverEmail"), "RECEIVER_EMAIL"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PreWeight2"), "WEIGHT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealWeight2"), "ACTUAL_WEIGHT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PreVolume"), "VOLUME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealVolume"), "ACTUAL_VOLUME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Length1"), "LENGTH"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Width1"), "WIDTH"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Height1"), "HEIGHT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Length2"), "ACTUAL_LENGTH"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Width2"), "ACTUAL_WIDTH"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Height2"), "ACTUAL_HEIGHT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CheckInDate"), "STORAGE_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CalculationProcess"), "VOLUMETRIC_WEIGHT_DESCRIPTION"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.UnitPrice"), "UNIT_PRICE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));

            // Show is non-modal, so the user can keep working in the list while the export window
            // is open. That window receives the same DataTable instance, not a copy.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.Order");
            win.Show();
        }
        /// <summary>
        /// 导出详细
        /// </summary>
        private void ExportDetail()
        {
            try
            {

                // Posts the checked order IDs, as a JSON array of strings, to the server export
                // endpoint on a BackgroundWorker. The returned Base64 data is saved as an .xlsx
                // file the user picks. A null DataTable throws here and is caught below.
                List<string> SelectedIdList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (SelectedIdList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                string json = JsonConvert.SerializeObject(SelectedIdList);

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    try
                    {
                        IsLoading = true;
                        Common.Result<object> result = DataRequest.Post<object>("/order/downloadExecl", json, 5 * 6 * 10000);
                        e.Result = result;

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    // IsLoading is cleared before the result check, so the loading state ends even
                    // when the request failed in DoWork and left e.Result null.
                    Common.Result<object> result = (Common.Result<object>)e.Result;

                    IsLoading = false;
                    if (result == null)
                    {
                        return;
                    }
                    if (result.Status == "success")
                    {
                        var SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        SaveFileDialog.Filter = Language.Get("Lang.characters.3");
                        SaveFileDialog.RestoreDirectory = true;
                        SaveFileDialog.FileName = "OrderData-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx";
                        if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The server returns the file as a Base64 string in Data; the cast
                            // throws when Data is not a string. An existing file at the chosen
                            // path is deleted first, then the decoded bytes are written.
                            var bytes = Convert.FromBase64String((string)result.Data);
                            if (System.IO.File.Exists(SaveFileDialog.FileName))
                            {
                                System.IO.File.Delete(SaveFileDialog.FileName);
                            }
                            System.IO.File.WriteAllBytes(SaveFileDialog.FileName, bytes);
                            #region 方法1
                            if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                // Process.Start on a file path opens it with the program
                                // associated with its extension.
                                Process.Start(SaveFileDialog.FileName);
                            }
                            #endregion

                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                };

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// FBA下載，Excel模版的文件格式
        /// </summary>
        private void ExportTelrebexOrderDetail()
        {
            try
            {

                // Works like ExportDetail but also sends the chosen template type. The server
                // reply is saved as a .zip file instead of an .xlsx file.
                List<string> SelectedIdList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (SelectedIdList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                int? excelType = null;
                // Maps the localized template name to 1 for sea or 2 for air. With no match,
                // excelType stays null and is serialized as null.
                if (SelectedDownLoadTemplate == Language.Get("Lang.SeaTempalteDownload"))
                {
                    excelType = 1;
                }
                else if (SelectedDownLoadTemplate == Language.Get("Lang.AirTempalteDownload"))
                {
                    excelType = 2;
                }


                // The body is a JSON object with the ID list under "params1" and the template type
                // under "params2", for example {"params1":["12","15"],"params2":1}.
                var obj = new { params1 = SelectedIdList, params2 = excelType };
                string json = JsonConvert.SerializeObject(obj);


                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    try
                    {
                        IsLoading = true;
                        Common.Result<object> result = DataRequest.Post<object>("/order/telrebexDownloadExecl", json, 5 * 6 * 10000);

                        e.Result = result;

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    Common.Result<object> result = (Common.Result<object>)e.Result;

                    IsLoading = false;
                    if (result == null)
                    {
                        return;
                    }
                    if (result.Status == "success")
                    {
                        var SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        SaveFileDialog.Filter = Language.Get("Lang.characters.3");
                        SaveFileDialog.RestoreDirectory = true;
                        SaveFileDialog.FileName = "OrderData-" + DateTime.Now.ToString("yyyyMMdd") + ".zip";
                        if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var bytes = Convert.FromBase64String((string)result.Data);
                            if (System.IO.File.Exists(SaveFileDialog.FileName))
                            {
                                System.IO.File.Delete(SaveFileDialog.FileName);
                            }
                            System.IO.File.WriteAllBytes(SaveFileDialog.FileName, bytes);
                            #region 方法1
                            if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                Process.Start(SaveFileDialog.FileName);
                            }
                            #endregion

                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                };

                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void RefreshSingleLine(List<long?> orderIds)
        {

            try
            {
                // For each table row, it compares the ID with every requested order ID, so the
                // cost grows with rows times IDs. A match calls queryOrderById and copies the
                // fresh values into the existing row. Matches for null IDs are skipped, and a
                // failed lookup leaves the row unchanged.
                foreach (DataRow RowItem in DataTable.Rows)
                {
                    long? id = Converter.Convert<long?>(RowItem["ID"]);
                    foreach (long? orderId in orderIds)
                    {
                        if (orderId != null)
                        {
                            if (orderId == id)
                            {
                                Dictionary<string, object> row = queryOrderById(id);
                                if (row != null)
                                {
                                    // Only the listed columns are overwritten. Columns such as
                                    // SITE_NAME, WAYBILL_NUM, WEIGHT, UNIT_PRICE and the warehouse
                                    // name keep their old values, and the lookup's query does not
                                    // select SITE_NAME, WEIGHT, UNIT_PRICE or the warehouse name
                                    // at all. Setting column values on a row that belongs to the
                                    // bound table updates the grid.
                                    RowItem["DEPARTURE"] = row["DEPARTURE"];
                                    RowItem["REFER_NUM"] = row["REFER_NUM"];
                                    RowItem["TELREBEX_WAREHOUSING_CODE"] = row["TELREBEX_WAREHOUSING_CODE"];
                                    RowItem["PRODUCT_CHANNEL_CODE"] = row["PRODUCT_CHANNEL_CODE"];
                                    RowItem["PRODUCT_CHANNEL_NAME"] = row["PRODUCT_CHANNEL_NAME"];
                                    RowItem["SENDER_NAME"] = row["SENDER_NAME"];
                                    RowItem["SENDER_ADDR"] = row["SENDER_ADDR"];
                                    RowItem["SENDER_EMAIL"] = row["SENDER_EMAIL"];
                                    RowItem["SENDER_PHONE"] = row["SENDER_PHONE"];
                                    RowItem["SENDER_EMAIL"] = row["SENDER_EMAIL"];
                                    RowItem["SENDER_UNIT"] = row["SENDER_UNIT"];
                                    RowItem["DES"] = row["DES"];
                                    RowItem["PIECES"] = row["PIECES"];
                                    RowItem["ACTUAL_PIECES"] = row["ACTUAL_PIECES"];
                                    RowItem["ACTUAL_WEIGHT"] = row["ACTUAL_WEIGHT"];
                                    RowItem["SCALE_WEIGHT"] = row["SCALE_WEIGHT"];
                                    RowItem["VOLUMETRIC_WEIGHT"] = row["VOLUMETRIC_WEIGHT"];
                                    RowItem["LENGTH"] = row["LENGTH"];
                                    RowItem["WIDTH"] = row["WIDTH"];
                                    RowItem["HEIGHT"] = row["HEIGHT"];
                                    RowItem["ACTUAL_LENGTH"] = row["ACTUAL_LENGTH"];
                                    RowItem["ACTUAL_WIDTH"] = row["ACTUAL_WIDTH"];
                                    RowItem["ACTUAL_HEIGHT"] = row["ACTUAL_HEIGHT"];
                                    RowItem["VOLUME"] = row["VOLUME"];
                                    RowItem["ACTUAL_VOLUME"] = row["ACTUAL_VOLUME"];
                                    RowItem["TOTAL_AMOUNT"] = row["TOTAL_AMOUNT"];
                                    RowItem["IS_TAX"] = row["IS_TAX"];
                                    RowItem["IS_CUSTOMS"] = row["IS_CUSTOMS"];
                                    RowItem["IS_PUBLISH"] = row["IS_PUBLISH"];
                                    RowItem["CUSTOMS_NUM"] = row["CUSTOMS_NUM"];
                                    RowItem["RECEIVER_NAME"] = row["RECEIVER_NAME"];
                                    RowItem["RECEIVER_UNIT"] = row["RECEIVER_UNIT"];
                                    RowItem["RECEIVER_ADDR"] = row["RECEIVER_ADDR"];
                                    RowItem["RECEIVER_CITY"] = row["RECEIVER_CITY"];
                                    RowItem["RECEIVER_POSTCODE"] = row["RECEIVER_POSTCODE"];
                                    RowItem["RECEIVER_PROVINCE"] = row["RECEIVER_PROVINCE"];
                                    RowItem["RECEIVER_PHONE"] = row["RECEIVER_PHONE"];
                                    RowItem["RECEIVER_EMAIL"] = row["RECEIVER_EMAIL"];
                                    RowItem["STATUS"] = row["STATUS"];
                                    RowItem["MEMO"] = row["MEMO"];

                                    RowItem["TRACKING_NUM"] = row["TRACKING_NUM"];
                                    RowItem["DES_TYPE"] = row["DES_TYPE"];
                                    RowItem["TERMS"] = row["TERMS"];
                                    RowItem["ITEM_TYPE"] = row["ITEM_TYPE"];
                                    RowItem["SPECIAL_GOODS"] = row["SPECIAL_GOODS"];
                                    RowItem["OUT_DATE"] = row["OUT_DATE"];
                                    RowItem["IS_PICK_UP"] = row["IS_PICK_UP"];
                                    RowItem["STORAGE_DATE"] = row["STORAGE_DATE"];
                                    RowItem["OPER_MEMO"] = row["OPER_MEMO"];
                                    RowItem["TELREBEX_NUM"] = row["TELREBEX_NUM"];
                                    RowItem["RESERVATION_NUM"] = row["RESERVATION_NUM"];
                                    RowItem["DELIVERY_TYPE"] = row["DELIVERY_TYPE"];
                                    RowItem["CLIENT_NAME"] = row["CLIENT_NAME"];

                                    RowItem["MANAGER_NAME"] = row["MANAGER_NAME"];
                                    RowItem["AUTH_ID"] = row["AUTH_ID"];
                                    RowItem["SERVICE_PROVIDER_NAME"] = row["SERVICE_PROVIDER_NAME"];
                                    RowItem["POD"] = row["POD"];
                                    RowItem["DELIVERY_EXPRESS"] = row["DELIVERY_EXPRESS"];
                                    RowItem["ORDER_TRACKING_ID"] = row["ORDER_TRACKING_ID"];
                                    RowItem["LADING_NUM"] = row["LADING_NUM"];
                                    RowItem["CONTAINER_NUM"] = row["CONTAINER_NUM"];
                                    RowItem["ETD"] = row["ETD"];
                                    RowItem["ETA"] = row["ETA"];
                                    RowItem["TWO_CARRIER"] = row["TWO_CARRIER"];
                                    RowItem["PICKUP_DATE"] = row["PICKUP_DATE"];
                                    RowItem["CHECK_LINK"] = row["CHECK_LINK"];
                                    RowItem["VESSEL"] = row["VESSEL"];
                                    RowItem["VOYAGE"] = row["VOYAGE"];

                                    RowItem["ORDER_TRACKING_MEMO"] = row["ORDER_TRACKING_MEMO"];

                                    RowItem["TOTAL_COST"] = row["TOTAL_COST"];
                                    RowItem["TOTAL_PAYMENT_FEE"] = row["TOTAL_PAYMENT_FEE"];
                                    RowItem["NO_PAYMENT_FEE"] = row["NO_PAYMENT_FEE"];
                                    RowItem["GROSS_PROFIT"] = row["GROSS_PROFIT"];
                                    RowItem["IS_MY_CREATED"] = row["IS_MY_CREATED"];
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads one order with the same joins and computed columns as Query, minus the warehouse
        /// and packing-list joins. Any exception is swallowed, and null is returned, which
        /// RefreshSingleLine treats as "leave the row unchanged".
        /// </summary>
        private Dictionary<string, object> queryOrderById(long? orderId)
        {
            try
            {
                // The ID is formatted straight into the SQL text. A long? formats to digits only,
                // and a null ID would leave "o.id = " with no value. The only caller here passes
                // non-null IDs.
                string sql = string.Format(@"SELECT
                                                              O.ID,
                                                              O.CLIENT_ID,
                                                              
                                                              O.DEPARTURE,
                                                              O.REFER_NUM,
                                                              O.TELREBEX_WAREHOUSING_CODE,
                                                              O.EXPRESS_MODEL_CODE AS PRODUCT_CHANNEL_CODE,
                                                              PC.NAME AS PRODUCT_CHANNEL_NAME,
                                                              O.SENDER_NAME,
                                                              O.SENDER_ADDR,
                                                              O.SENDER_EMAIL,
                                                              O.SENDER_PHONE,
                                                              O.SENDER_UNIT,
                                                              CCC.NAME AS DES,
                                                              O.PIECES,
                                                              O.ACTUAL_PIECES,
                                                              
                                                              O.ACTUAL_WEIGHT,
                                                                o.SCALE_WEIGHT,
                                                              O.VOLUMETRIC_WEIGHT,
                                                              O.LENGTH,
                                                              O.WIDTH,
                                                              O.HEIGHT,
                                                              O.ACTUAL_LENGTH,
                                                              O.ACTUAL_WIDTH,
                                                              O.ACTUAL_HEIGHT,
                                                              O.VOLUME,
                                                              O.ACTUAL_VOLUME,
                                                              O.TOTAL_AMOUNT,
                                                              O.IS_TAX,
                                                              O.IS_CUSTOMS,
                                                              O.IS_PUBLISH,
                                                              O.CUSTOMS_NUM,
                                                              O.RECEIVER_NAME,
                                                              O.RECEIVER_UNIT,
                                                              O.RECEIVER_ADDR,
                                                              O.RECEIVER_CITY,
                                                              O.RECEIVER_POSTCODE,
                                                              O.RECEIVER_PROVINCE,
                                                              O.RECEIVER_PHONE,
                                                              O.RECEIVER_EMAIL,
                                                              O.CREATE_USER,
                                                              O.CREATE_DATE,
                                                              O.MODIFY_USER,
                                                              O.MODIFY_DATE,
                                                              O.STATUS,
                                                              O.MEMO,

                                                              O.WAYBILL_NUM,
                                                              O.TRACKING_NUM,
                                                              O.DES_TYPE,
                                                              O.TERMS,
                                                              O.ITEM_TYPE,
                                                              O.SPECIAL_GOODS,
                                                              O.OUT_DATE,
                                                              O.IS_PICK_UP,
                                                              O.STORAGE_DATE,
                                                              O.OPER_MEMO,
                                                              O.TELREBEX_NUM,
                                                              O.RESERVATION_NUM,
                                                              O.DELIVERY_TYPE,
                                                              C.NAME AS CLIENT_NAME,
                                                                
                                                              O.MANAGER_NAME,
                                                              C.AUTH_ID,
                                                              O.SERVICE_PROVIDER AS SERVICE_PROVIDER_NAME,
                                                              O.POD,
                                                              O.DELIVERY_EXPRESS,
                                                              OT.ID AS ORDER_TRACKING_ID,
                                                              OT.LADING_NUM,
                                                              OT.CONTAINER_NUM,
                                                              OT.ETD, 
                                                              OT.ETA,
                                                              OT.TWO_ETD,
                                                              OT.TWO_ETA,
                                                              OT.TWO_CARRIER,
                                                              OT.PICKUP_DATE,
                                                              OT.DEMOLITION_DATE,
                                                              OT.DELIVERY_DATE,
                                                              OT.CHECK_LINK,
                                                              OT.VESSEL,
                                                              OT.VOYAGE,
                                                              OT.MEMO AS ORDER_TRACKING_MEMO,
                                                              CC.TOTAL_AMOUNT AS TOTAL_COST,
                                                              OFF.TOTAL_IS_PAYMENT_FEE AS TOTAL_PAYMENT_FEE,
                                                              (NVL(O.TOTAL_AMOUNT,0.00)-OFF.TOTAL_IS_PAYMENT_FEE) AS NO_PAYMENT_FEE,
                                                              (NVL(O.TOTAL_AMOUNT,0.00)-CC.TOTAL_AMOUNT) AS GROSS_PROFIT
                                                             ,(CASE C.NAME WHEN O.CREATE_USER THEN '1' ELSE '0' END ) AS IS_MY_CREATED
                                                            FROM
                                                              T_ORDER O
                                                                LEFT JOIN T_CLIENT C ON C.ID=O.CLIENT_ID
                                                                LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE=O.EXPRESS_MODEL_CODE
                                                                LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID
                                                                LEFT JOIN (SELECT C.CODE,MIN(C.CNAME) AS NAME,COUNT(*) FROM T_COUNTRY C
                                                                    GROUP BY C.CODE HAVING COUNT(*)>=1) CCC ON CCC.CODE =O.DES
                                                                LEFT JOIN (SELECT SUM(NVL(AMOUNT,0.00)) AS TOTAL_IS_PAYMENT_FEE,
                                                                                  ORDER_ID
                                                                FROM T_ORDER_FEE
                                                                WHERE IS_PAYMENT = 1 GROUP BY ORDER_ID)
                                                                  OFF ON OFF.ORDER_ID = O.ID
                                                                LEFT JOIN  (SELECT NVL(SUM(C.AMOUNT),0.00) AS TOTAL_AMOUNT,C.ORDER_ID FROM T_COST C GROUP BY C.ORDER_ID ) CC ON CC.ORDER_ID=O.ID
                                                            WHERE 1=1 and  o.id = {0}", orderId);
                return DataRequest.QueryDictionary(sql);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Reloads the product-channel choices for the selected destination. It keeps active type-2
        /// channels that have an active link to a country with that code, or channels with any
        /// active link when DesCode is empty. The previous check states in DataExpressModel are
        /// lost because the collection is rebuilt.
        /// </summary>
        private void DesSelectionChanged()
        {
            string desWhereStr = "";
            if (!string.IsNullOrEmpty(DesCode))
            {
                // Each single quote in the code is doubled so that it stays inside the SQL string
                // literal, for example O'X becomes O''X.
                desWhereStr = string.Format(" AND C.CODE = '{0}' ", DesCode.Replace("'", "''"));
            }
            try
            {
                string sql = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.TYPE = 2  AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1   {0} ) ", desWhereStr);
                DataTable productChanneldt = DataRequest.Query(sql);
                // An empty or null result still assigns a new empty collection, so Query then adds
                // no channel filter because nothing is checked.
                if (productChanneldt != null && productChanneldt.Rows.Count > 0)
                {
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                    foreach (DataRow item in productChanneldt.Rows)
                    {
                        // Each row becomes an ExpressModel; the fallback values given for CODE,
                        // NAME and DELIVERY_TYPE are used only when the DataRow value is null.
                        ExpressModel obj = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(item["ID"] == null ? null : item["ID"]),
                            Code = Converter.Convert<string>(item["CODE"] == null ? "" : item["CODE"]),
                            Name = Converter.Convert<string>(item["NAME"] == null ? "" : item["NAME"]),
                            DeliveryType = Converter.Convert<int?>(item["DELIVERY_TYPE"] == null ? 1 : item["DELIVERY_TYPE"])
                        };

                        DataExpressModel.Add(obj);

                    }
                }
                else
                {
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                }

            }
            catch (Exception ex)
            {

                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 产品渠道收数据源返回请求结果
        /// </summary>
        /// <param name="list"></param>
        private void productListToObservableCollection(List<ExpressModel> list)
        {
            // Fills DataExpressModel from the initial product list given to the constructor; a
            // null list gives an empty collection rather than null.
            if (list == null)
            {
                DataExpressModel = new ObservableCollection<ExpressModel>();
                return;
            }
            DataExpressModel = new ObservableCollection<ExpressModel>();
            foreach (ExpressModel item in list)
            {
                // Entries whose Type is 1 are left out of the choices; every other type is added
                // in the list's order.
                if (item.Type != 1)
                {
                    DataExpressModel.Add(item);
                }
            }
        }
        #endregion
    }
}
