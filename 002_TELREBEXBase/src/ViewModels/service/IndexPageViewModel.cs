/*
 * Backs an order list screen. It builds a parameterized SQL query from the filter properties, runs
 * it on a BackgroundWorker and publishes the rows as DataTable, with running totals of fee, weight
 * and row count. Each row carries an IsSelected column, which the remove, keep, delete, export,
 * bill and label actions read. Row, the current grid row, drives the single-order dialogs for
 * editing, fees, costs and tracking. After such a dialog succeeds, only that order is re-read
 * through queryOrderById and RefreshSingleLine, whereas add and delete rerun Query with "1". The
 * constructor must run first: it sets button visibility from user permissions, wires the commands
 * and loads the product channel and status lists that Query filters on.
 */
using Common;
using Common.Ext;
using Common.Ext.Models;
using Common.Export;
using Common.Model;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.ViewModels.Finance;
using TELREBEX.Base.Views.Finance;
using TELREBEX.Base.Views.Service;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using DataGrid = System.Windows.Controls.DataGrid;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// NotificationObject from Prism supplies RaisePropertyChanged. The setters below call it with
    /// a literal name string, and that string must match the bound property name for the view to
    /// see the change.
    /// </summary>
    public class IndexPageViewModel : NotificationObject
    {
        /// <summary>
        /// Query("1") copies this into PageArgument.RowsStart and sets RowsEnd to 0, so a fresh
        /// search asks for the first 5000 rows by default. Query("2") advances the window by a
        /// fixed 5000, not by this value, so changing it only alters the first window.
        /// </summary>
        private int _pageCount = 5000;

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }
        /// <summary>
        /// Sum of ACTUAL_WEIGHT over the rows held in DataTable. Query recomputes it with
        /// DataTable.Compute, RemoveSelectedItem subtracts from it and KeepSelectedItem resums it.
        /// Because it is nullable, one null term in those adjustments leaves it null. The setter
        /// skips notification when the value is unchanged.
        /// </summary>
        private decimal? _totalWeight;

        public decimal? TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    RaisePropertyChanged("TotalWeight");
                }
            }
        }

        /// <summary>
        /// Sum of TOTAL_AMOUNT over the rows in DataTable, maintained the same way as TotalWeight.
        /// RefreshSingleLine can change a row's TOTAL_AMOUNT without touching this sum, so the two
        /// can drift until the next Query.
        /// </summary>
        private decimal? _totalFee;

        public decimal? TotalFee
        {
            get { return _totalFee; }
            set
            {
                if (_totalFee != value)
                {
                    _totalFee = value;
                    RaisePropertyChanged("TotalFee");
                }
            }
        }

        /// <summary>
        /// Holds a VisibilityModel value rather than a bool. The constructor starts it VISIBLE and
        /// collapses it for users holding Q_TELREBEX or Q_Overseas_warehouse.
        /// </summary>
        private string _isHiddenProductChannelTypeCommand;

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

        public int? ProductChannelType
        {
            get { return _productChannelType; }
            set
            {
                _productChannelType = value;
                RaisePropertyChanged("ProductChannelType");
            }
        }

        /// <summary>
        /// Backs IsHiddenManagermentCommand, which works in reverse to the other permission flags:
        /// it starts VISIBLE and is collapsed when the user holds Q_Order.
        /// </summary>
        private string _sHiddenManagermentCommand;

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

        /// <summary>
        /// Manager name filter. Query matches O.MANAGER_NAME exactly and skips the filter when the
        /// text is blank or equals the localized Lang.None text, so a None choice in the view means
        /// no filter.
        /// </summary>
        private string _managerment;

        public string Managerment
        {
            get { return _managerment; }
            set
            {
                _managerment = value;
                RaisePropertyChanged("Managerment");
            }
        }

        /// <summary>
        /// ExportTelrebexOrderDetail compares this by its localized text. The sea template text
        /// sends download type 1, the air template text sends 2, and anything else, including null,
        /// sends null.
        /// </summary>
        private string _selectedDownLoadTemplate;

        public string SelectedDownLoadTemplate
        {
            get { return _selectedDownLoadTemplate; }
            set
            {
                _selectedDownLoadTemplate = value;
                RaisePropertyChanged("SelectedDownLoadTemplate");
            }
        }

        /// <summary>
        /// Choice list for the detail template picker. The constructor gives it a single entry
        /// whose Name is the localized air template text, the same text ExportTelrebexOrderDetail
        /// maps to download type 2.
        /// </summary>
        private IList<IntEntry> _downLoadTemplate;
        public IList<IntEntry> DownLoadTemplate
        {
            get { return _downLoadTemplate; }
            set
            {
                _downLoadTemplate = value;
                RaisePropertyChanged("DownLoadTemplate");
            }
        }

        /// <summary>
        /// Choice list for the bill template picker. The constructor builds it as its own List
        /// holding the same single air entry.
        /// </summary>
        private IList<IntEntry> _downLoadBillTemplate;
        public IList<IntEntry> DownLoadBillTemplate
        {
            get { return _downLoadBillTemplate; }
            set
            {
                _downLoadBillTemplate = value;
                RaisePropertyChanged("DownLoadBillTemplate");
            }
        }

        /// <summary>
        /// Like the other IsHidden…Command flags, holds VisibilityModel.VISIBLE or COLLAPSED. The
        /// constructor starts it collapsed and shows it when the user has any of the tracking
        /// permissions.
        /// </summary>
        private string _isHiddenOrderTrackCommand;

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

        /// <summary>
        /// Set to COLLAPSED in the constructor, and none of the constructor's permission checks
        /// makes it visible.
        /// </summary>
        private string _isHiddenExportFeeCommand;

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

        /// <summary>
        /// Shown by the constructor only with the DoloadLabelOrder permission.
        /// </summary>
        private string _isHiddenDoloadLabelOrderCommand;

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

        /// <summary>
        /// Shown when the user has any one of the add, update or query fee permissions.
        /// </summary>
        private string _isHiddenOrderFeeCommand;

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

        /// <summary>
        /// Shown only with the AddCost permission.
        /// </summary>
        private string _isHiddenOrderCostCommand;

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

        /// <summary>
        /// Shown only with the AddOrder permission.
        /// </summary>
        private string _isHiddenAddCommand;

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

        /// <summary>
        /// Shown only with the UpdateOrder permission.
        /// </summary>
        private string _isHiddenUpdateCommand;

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

        /// <summary>
        /// Shown only with the ExportOrder permission.
        /// </summary>
        private string _isHiddenExportCommand;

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

        /// <summary>
        /// Shown only with the DoloadOrder permission.
        /// </summary>
        private string _isHiddenDoloadCommand;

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

        /// <summary>
        /// Shown only with the DoloadOrderBill permission.
        /// </summary>
        private string _isHiddenDoloadBillCommand;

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

        /// <summary>
        /// Shown only with the DeleteOrder permission.
        /// </summary>
        private string _isHiddenDeleteCommand;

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

        private string _selectionFormat;

        public string SelectionFormat
        {
            get
            {
                return _selectionFormat;
            }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        /// <summary>
        /// Busy flag. Each BackgroundWorker sets it inside DoWork and clears it in its completion
        /// handler. In PrintTelrebexSquattingLabel it is cleared even after a failure, because that
        /// DoWork swallows its exceptions.
        /// </summary>
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Filled, together with ClientName, by the picker in Client. Query filters on ClientName
        /// only, so this id does not narrow the search.
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }

        /// <summary>
        /// Prefix filter. Query binds it into upper(c.name) like upper(? || '%'), so typing ab
        /// matches a client named ABC Trading but not one named XAB.
        /// </summary>
        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        private string _waybillNumber;

        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        private string _referenceNo;

        public string ReferenceNo
        {
            get { return _referenceNo; }
            set
            {
                _referenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }



        private string _des;
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }

        private int? _state;

        public int? State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        private DateTime? _checkInBeginDate;

        public DateTime? CheckInBeginDate
        {
            get { return _checkInBeginDate; }
            set
            {
                _checkInBeginDate = value;
                RaisePropertyChanged("CheckInBeginDate");
            }
        }

        private DateTime? _checkInEndDate;

        public DateTime? CheckInEndDate
        {
            get { return _checkInEndDate; }
            set
            {
                _checkInEndDate = value;
                RaisePropertyChanged("CheckInEndDate");
            }
        }

        private DateTime? _checkOutBeginDate;

        public DateTime? CheckOutBeginDate
        {
            get { return _checkOutBeginDate; }
            set
            {
                _checkOutBeginDate = value;
                RaisePropertyChanged("CheckOutBeginDate");
            }
        }

        private DateTime? _checkOutEndDate;

        public DateTime? CheckOutEndDate
        {
            get { return _checkOutEndDate; }
            set
            {
                _checkOutEndDate = value;
                RaisePropertyChanged("CheckOutEndDate");
            }
        }

        private int? _goodsType;

        public int? GoodsType
        {
            get { return _goodsType; }
            set
            {
                _goodsType = value;
                RaisePropertyChanged("GoodsType");
            }
        }

        private int? _orderStatus;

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
        /// Grid data. Each row needs an IsSelected value that Boolean.Parse accepts, such as True
        /// or False. The selection-based actions parse it, and a DBNull value (empty text) or a
        /// missing column throws inside their try blocks.
        /// </summary>
        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// Current grid row. Track, Update, CostInfo and OrderFeeInfo read its ID column,
        /// independently of the IsSelected checkboxes.
        /// </summary>
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }


        private bool? _isReadOnlyTextBox;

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
        /// 单号类型
        /// </summary>
        private int _numberType;

        /// <summary>
        /// Chooses which columns Query searches Number in: 0 waybill, 1 tracking, 2 all six number
        /// columns OR-ed together, 3 reference, 4 TELREBEX number, 5 lading, 6 container. Any other
        /// value adds no number filter.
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
        /// 单号
        /// </summary>
        public string _number;

        /// <summary>
        /// Free text that may hold several numbers. Query splits it on runs of whitespace, so a
        /// pasted column of numbers searches for each one.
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
        /// Product channel options. Query filters o.express_model_code by the Code of each
        /// IsSelected item. The constructor fills the list from ExpressProduct without its Type 2
        /// entries. DesSelectionChanged replaces the whole collection, which drops earlier
        /// selections.
        /// </summary>
        private ObservableCollection<ExpressModel> _dataExpressModel;
        public ObservableCollection<ExpressModel> DataExpressModel
        {
            get { return _dataExpressModel; }
            set
            {
                _dataExpressModel = value;
                RaisePropertyChanged("DataExpressModel");
            }
        }

        /// <summary>
        /// Status options from the OrderStatus provider. Query turns the selected Values into an
        /// o.status IN list. With nothing selected, or with a null Value among the selection, Query
        /// excludes status 70 instead.
        /// </summary>
        private IList<IntEntry> _dataStatus;
        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }
            set
            {
                _dataStatus = value;
                RaisePropertyChanged("dataStatus");
            }
        }

        private bool _isDropDownOpen;
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }

        private IList<DestinationModel> _saveDataDes;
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
        /// When not null, Query adds an exact match on o.DELIVERY_TYPE.
        /// </summary>
        private int? _deliveryType;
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

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged("PageSize");
                }
            }
        }

        // 当前页
        private int _currentPage;

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
        }

        // 总页数
        private int _totalPage;

        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
        }

        // 总条数
        private int _totalCount;

        /// <summary>
        /// Query sets this to the number of rows now held in DataTable after a load or an append,
        /// not to a server-side total. RemoveSelectedItem and KeepSelectedItem adjust it by the
        /// rows they drop or keep.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
        }

        /// <summary>
        /// Destination code with two uses. Query adds o.des = ? with it, and DesSelectionChanged
        /// reloads the product channels linked to that country code. An empty value removes both
        /// the filter and the country restriction.
        /// </summary>
        private string _desCode;
        public string DesCode
        {
            get { return _desCode; }
            set
            {
                if (_desCode != value)
                {
                    _desCode = value;
                    RaisePropertyChanged("DesCode");
                }
            }
        }

        /// <summary>
        /// The string parameter goes straight to Query: "1" starts a new search from the first
        /// window, and "2" appends the next window of rows to the current table.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand<object> CallCommand3 { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand ExportDetailedCommand { get; private set; }
        public DelegateCommand ExportTELREBEXDetailedCommand { get; private set; }
        /// <summary>
        /// Shares the Update method with UpdateCommand, so a double click opens the same editor for
        /// the current Row.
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
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }
        /// <summary>
        /// Every IsHidden flag gets its default before the permission checks run. A flag therefore
        /// keeps that default unless a check flips it. Button permission names are passed through
        /// Language.Get before HasPermition, while the Q_Order, Q_TELREBEX and Q_Overseas_warehouse
        /// codes are passed as literal strings.
        /// </summary>
        public IndexPageViewModel()
        {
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
            // The fee button needs just one of the three fee permissions.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee"))
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee"))
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryFee")))
            {
                IsHiddenOrderFeeCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DoloadLabelOrder")))
            {
                IsHiddenDoloadLabelOrderCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryTracking"))
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking"))
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateTracking"))
                || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryTracking")))
            {
                IsHiddenOrderTrackCommand = VisibilityModel.VISIBLE;
            }
            // Reverse check: holding Q_Order hides the manager filter instead of showing
            // something.
            if (UserPermition.HasPermition("Q_Order"))
            {
                IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
            }
            if (UserPermition.HasPermition("Q_TELREBEX") || UserPermition.HasPermition("Q_Overseas_warehouse"))
            {
                IsHiddenProductChannelTypeCommand = VisibilityModel.COLLAPSED;
            }

            // Each command calls a method of this class. Add and Delete rerun Query("1") after
            // they succeed, while the row-level dialogs refresh only their own row.
            CostInfoCommand = new DelegateCommand(CostInfo);
            OrderFeeInfoCommand = new DelegateCommand(OrderFeeInfo);
            TrackCommand = new DelegateCommand(Track);
            QueryCommand = new DelegateCommand<string>(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            DeleteCommand = new DelegateCommand(Delete);
            ClientCommand = new DelegateCommand(Client);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            ExportDetailedCommand = new DelegateCommand(ExportDetail);
            ExportTELREBEXDetailedCommand = new DelegateCommand(ExportTelrebexOrderDetail);
            MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            PrintTelrebexWarehouseReceiptLabelCommand = new DelegateCommand(PrintTelrebexWarehouseReceiptLabel);
            PrintTelrebexSquattingLabelCommand = new DelegateCommand(PrintTelrebexSquattingLabel);
            PrintTelrebexBillCommand = new DelegateCommand(PrintTelrebexBill);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);

            // Query reads IsSelected and Value from these entries, and a selected entry whose
            // Value is null makes it fall back to excluding status 70.
            DataStatus = new OrderStatus { Optional = true }.ProvideValue();

            // The provider's result is cast to List<ExpressModel>, so it must be that concrete
            // type or the constructor throws. The helper then drops Type 2 channels, in line with
            // the TYPE 1 condition in Query.
            IList<ExpressModel> express = new ExpressProduct { Optional = true }.ProvideValue();
            productListToObservableCollection((List<ExpressModel>)express);

            CurrentPage = 1;

            // Each template picker starts with one entry, the localized air template text. They
            // are built as two separate lists, so changing one does not change the other.
            var downLoadTemplate = new List<IntEntry>() { new IntEntry() {
                   Name= Language.Get("Lang.AirTempalteDownload"),
                }};
            DownLoadTemplate = downLoadTemplate;


            var downLoadBillTemplate = new List<IntEntry>() { new IntEntry() {
                   Name= Language.Get("Lang.AirTempalteDownload"),
                }};
            DownLoadBillTemplate = downLoadBillTemplate;
        }

        /// <summary>
        /// 移除选中项
        /// </summary>
        public void RemoveSelectedItem()
        {
            // Nothing to remove before the first query has produced a table.
            if (DataTable == null)
            {
                return;
            }
            try
            {
                // ToList takes a snapshot, so rows can be removed from DataTable inside the loop
                // without breaking an enumeration over the table.
                var selectedItems = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();

                foreach (var item in selectedItems)
                {
                    // Each removed row's amount and weight come off the totals. For example, with
                    // TotalFee 300, removing rows of 100 and 50 leaves 150. A null total, or an
                    // amount that converts to null, leaves the total null.
                    TotalFee = TotalFee - Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString());
                    TotalWeight = TotalWeight - Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                    DataTable.Rows.Remove(item);
                }
                // The count drops by the number of removed rows, keeping it equal to
                // DataTable.Rows.Count as Query sets it.
                TotalCount = TotalCount - selectedItems.Count();
            }
            catch (Exception ex)
            {
                // Parse failures on IsSelected or on the amount columns end up here, and the rows
                // removed so far stay removed.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 保持选中项
        /// </summary>
        public void KeepSelectedItem()
        {

            if (DataTable == null)
            {
                return;
            }
            try
            {
                var selectedItems = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();

                // Clone copies the columns but no rows. Each kept row is re-added through its
                // ItemArray, which creates a new row owned by the new table, because a DataRow
                // cannot be added to a second table.
                var _dataTable = new DataTable();
                _dataTable = DataTable.Clone();
                // Totals restart at 0 and are summed over the kept rows. For example, keeping rows
                // with TOTAL_AMOUNT 100 and 50 gives TotalFee 150. A value that converts to null
                // makes the nullable sum null from then on.
                TotalFee = 0;
                TotalWeight = 0;
                foreach (var item in selectedItems)
                {
                    _dataTable.Rows.Add(item.ItemArray);

                    TotalFee = TotalFee + Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString());
                    TotalWeight = TotalWeight + Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                }

                // The whole table is swapped instead of having rows deleted from it. This raises
                // the DataTable notification so the grid rebinds to the kept rows. Keeping nothing
                // leaves an empty table with the same columns.
                DataTable = _dataTable;
                TotalCount = selectedItems.Count();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 跟踪
        /// </summary>
        public void Track()
        {
            int? id = null;
            if (Row != null)
            {
                // The ID is converted to int? and set on the window's OrderTrackingViewModel
                // before ShowDialog, so the window opens on this order. The dialog result is
                // ignored, and no row is refreshed afterwards.
                id = Converter.Convert<int?>(Row["ID"]);
                OrderTrackingWindow orderTrackingWindow = new OrderTrackingWindow();
                //加载模型数据
                (orderTrackingWindow.DataContext as OrderTrackingViewModel).Id = id;

                orderTrackingWindow.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 费用信息
        /// </summary>
        public void OrderFeeInfo()
        {
            // Unlike Track and Update, this returns silently when no row is current.
            if (Row == null)
            {
                return;
            }
            OrderFeeInfoWindow orderFeeInfoWindow = new OrderFeeInfoWindow();
            OrderFeeInfoViewModel orderFeeInfoViewModel = orderFeeInfoWindow.DataContext as OrderFeeInfoViewModel;

            //加载模型数据
            orderFeeInfoViewModel.OrderId = Converter.Convert<int?>(Row["ID"]);
            // Only a true dialog result triggers a refresh, and only for this order's row through
            // RefreshSingleLine. TotalFee is not recomputed.
            var result = orderFeeInfoWindow.ShowDialog();

            if (result == true)
            {
                List<long?> ids = new List<long?>();
                ids.Add(Converter.Convert<long?>(Row["ID"]));
                RefreshSingleLine(ids);
            }
        }

        /// <summary>
        /// 成本信息
        /// </summary>
        public void CostInfo()
        {
            // Returns silently without a current row, like OrderFeeInfo.
            if (Row == null)
            {
                return;
            }
            CostInfoWindow win = new CostInfoWindow();
            CostInfoViewModel viewModel = win.DataContext as CostInfoViewModel;

            //加载模型数据
            viewModel.OrderId = Converter.Convert<int?>(Row["ID"]);
            // A true result re-reads just this order, which picks up the new TOTAL_COST and
            // GROSS_PROFIT values. The page totals keep their old sums.
            var result = win.ShowDialog();

            if (result == true)
            {
                List<long?> ids = new List<long?>();
                ids.Add(Converter.Convert<long?>(Row["ID"]));
                RefreshSingleLine(ids);
            }
        }

        /// <summary>
        /// FBA账单打印
        /// </summary>
        private void PrintTelrebexBill()
        {
            try
            {
                // Through DataTable?. a missing table counts as an empty selection and leads to
                // the same prompt.
                var row = DataTable?.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                if (row == null || row.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                // The set of CLIENT_ID texts must end up with a single entry. Selecting rows of
                // clients 7, 7 and 9 yields {7, 9}, and the bill is refused.
                var auid = new HashSet<string>();
                var ids = new List<long?>();
                for (int i = 0; i < row.Count; i++)
                {
                    var data = row[i];
                    auid.Add(Converter.Convert<string>(data["CLIENT_ID"]));
                    ids.Add(Converter.Convert<long?>(data["ID"]));
                }

                if (auid.Count > 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseChackOneClientData"));
                    return;
                }
                // orderType and enterpriseType are fixed values sent along with the selected order
                // ids. The anonymous property names become the JSON field names the endpoint
                // receives.
                var selectedData = new
                {
                    orderType = 2,
                    enterpriseType = 1,
                    orderIds = ids
                };

                string json = JsonConvert.SerializeObject(selectedData);
                // The post runs on a worker thread. If it throws, the message is shown, e.Result
                // stays null and the completion handler only clears IsLoading.
                BackgroundWorker backgroundWorker = new BackgroundWorker();

                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        this.IsLoading = true;
                        // Every server post in this class passes the same 300000 value as its
                        // third argument.
                        var res = DataRequest.Post<object>("/fm/orderFee/downloadBill", json, 300000);
                        e.Result = res;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };

                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    // res.Data is treated as a base64 string holding the workbook, which is
                    // decoded below.
                    var res = (Common.Result<object>)e.Result;
                    this.IsLoading = false;
                    if (res == null)
                    {
                        return;
                    }
                    if (res.Status == "success")
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = Language.Get("Lang.characters.3");
                        sfd.RestoreDirectory = true;
                        // The default name is OrderData-, then today's yyyyMMdd, then a random
                        // non-negative int, so repeated downloads on the same day get different
                        // default names.
                        sfd.FileName = "OrderData-" + DateTime.Now.ToString("yyyyMMdd") + new Random().Next().ToString() + ".xlsx";
                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Any file already at the chosen path is removed before the decoded
                            // bytes are written. The user can then open the result with the
                            // program associated with .xlsx.
                            byte[] data = Convert.FromBase64String((string)res.Data);
                            if (File.Exists(sfd.FileName))
                            {
                                File.Delete(sfd.FileName);
                            }
                            File.WriteAllBytes(sfd.FileName, data);
                            if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                System.Diagnostics.Process.Start(sfd.FileName);
                            }
                        }
                    }
                    else
                    {
                        // A non-success status shows the server message after the localized
                        // save-failed text, and no file is written.
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + res.Message);
                    }
                };

                backgroundWorker.RunWorkerAsync();

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// FBA卡板标签打印
        /// </summary>
        private void PrintTelrebexSquattingLabel()
        {
            try
            {
                // Unlike the bill, a null DataTable throws here, and the outer catch rethrows it.
                var list = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, e) =>
                {
                    this.IsLoading = true;
                    try
                    {
                        // Only the first selected row gets a label. Any further selected rows are
                        // ignored.
                        if (list.Count > 0)
                        {
                            var first = list[0];
                            // Fetches that order's packing numbers in sorted order. Their count
                            // becomes the pieces value on the label: three packing rows print
                            // pieces 3 with all three numbers listed.
                            string sql = string.Format("SELECT PL.PACKING_NO FROM T_PACKING_LIST PL WHERE PL.ORDER_ID={0} order by PL.PACKING_NO", Converter.Convert<long?>(first["ID"]));
                            List<string> packingList = DataRequest.QueryList<string>(sql, null);
                            // With a null packing list the worker ends without a result, so the
                            // completion handler opens nothing.
                            if (packingList == null)
                            {
                                return;
                            }
                            int pieces = packingList.Count();
                            string waybillNum = Converter.Convert<string>(first["WAYBILL_NUM"]);
                            string telrebexNum = Converter.Convert<string>(first["TELREBEX_NUM"]);
                            // When DELIVERY_TYPE reads as null it is taken as 2. The value then
                            // picks the localized text under Lang.Enum.DeliveryType.<value> for
                            // fuTransportType.
                            var deliveryType = first["DELIVERY_TYPE"] == null ? 2 : first["DELIVERY_TYPE"];
                            // The nested data object is the label content. departureStationCode
                            // and telrebexReservationCode both come from
                            // TELREBEX_WAREHOUSING_CODE. labelUrl carries the localized text under
                            // Lang.characters.TelrebexSquattingLabel.
                            var labelData = new
                            {
                                data = new
                                {
                                    productType = Converter.Convert<string>(first["PRODUCT_CHANNEL_NAME"]),
                                    clientId = Converter.Convert<long?>(first["CLIENT_ID"]),
                                    authId = Converter.Convert<string>(first["AUTH_ID"]),
                                    departureStationCode = Converter.Convert<string>(first["TELREBEX_WAREHOUSING_CODE"]),
                                    telrebexReservationCode = Converter.Convert<string>(first["TELREBEX_WAREHOUSING_CODE"]),
                                    waybillNum = waybillNum,
                                    telrebexNum = telrebexNum,
                                    pieces = pieces,
                                    packingNoArray = packingList,
                                    fuTransportType = Language.Get("Lang.Enum.DeliveryType." + Converter.Convert<string>(deliveryType))
                                },
                                labelUrl = Language.Get("Lang.characters.TelrebexSquattingLabel")
                            };
                            string json = JsonConvert.SerializeObject(labelData);
                            Result<string> res = DataRequest.Post<string>("/label/telrebexSquattingLabel", json, 300000);
                            // The label is written only when the status is success and Data is
                            // non-empty. Otherwise the server message is shown and no file is
                            // opened.
                            if (res.Status == "success" && !string.IsNullOrEmpty(res.Data))
                            {
                                string folderName = Environment.CurrentDirectory + @"\DownloadTemplate";
                                // The target is DownloadTemplate under the current working
                                // directory. The file name joins the waybill number, the localized
                                // label name and a timestamp to the second, with .pdf appended.
                                string strPath = folderName + @"\" + waybillNum + Language.Get("Lang.characters.TelrebexSquattingLabel") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                                // '+' is a base64 digit that URL or form decoding turns into a
                                // space. Spaces are put back as '+' so Convert.FromBase64String
                                // accepts the text.
                                res.Data = res.Data.Replace(' ', '+');
                                MemoryStream stream = new MemoryStream(Convert.FromBase64String(res.Data));
                                byte[] buffer = stream.ToArray();
                                try
                                {
                                    if (!Directory.Exists(folderName))
                                    {
                                        Directory.CreateDirectory(folderName);
                                    }
                                    // File.Create followed by Close leaves an empty file. The
                                    // FileStream opened with FileMode.Create then truncates it and
                                    // writes the decoded PDF.
                                    File.Create(strPath).Close();
                                    using (FileStream fs = new FileStream(strPath, FileMode.Create, FileAccess.Write))
                                    {
                                        fs.Write(buffer, 0, buffer.Length);
                                        fs.Flush();
                                    }
                                    // The path becomes the worker's result, and the completion
                                    // handler hands it to the shell to open.
                                    e.Result = strPath;
                                }
                                catch (Exception ex)
                                {
                                    // Write failures show their message and leave e.Result null,
                                    // so nothing is opened.
                                    MessageBox.Show(ex.Message);
                                }
                                stream.Close();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DoFailed") + " " + res.Message);
                            }
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                        }
                    }
                    catch (Exception)
                    {
                    }
                };
                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    // A null or blank result, from any failure or early return, opens nothing.
                    // IsLoading is cleared in every case.
                    string strPdfPath = (string)e.Result;
                    if (!string.IsNullOrWhiteSpace(strPdfPath))
                    {
                        Process.Start(strPdfPath);
                    }
                    this.IsLoading = false;
                };
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike PrintTelrebexSquattingLabel, this runs on the caller's thread without setting
        /// IsLoading, and labels only the first selected waybill number.
        /// </summary>
        private void PrintTelrebexWarehouseReceiptLabel()
        {
            try
            {
                // Collects the WAYBILL_NUM text of every checked row. The label request uses only
                // index 0.
                List<string> waybillNums = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                if (waybillNums.Count > 0)
                {
                    var data = new
                    {
                        waybillNum = Common.Utils.Converter.Convert<string>(waybillNums[0]),
                        labelUrl = Language.Get("Lang.characters.TelrebexWarehouseReceiptLabel")
                    };
                    string json = JsonConvert.SerializeObject(data);
                    // Sends only the waybill number and the localized label text. The response is
                    // checked the same way as for the squatting label.
                    Common.Result<string> res = DataRequest.Post<string>("/label/telrebexWarehouseReceiptLabel", json, 300000);
                    if (res.Status == "success" && !string.IsNullOrEmpty(res.Data))
                    {
                        string folderName = System.Environment.CurrentDirectory + @"\DownloadTemplate";
                        // The path is built from the waybill number, the localized label name and
                        // a timestamp to the second, so two prints of the same waybill within one
                        // second target the same file.
                        string strPath = folderName + @"\" + data.waybillNum + Language.Get("Lang.characters.TelrebexWarehouseReceiptLabel") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf";
                        // Restores '+' characters that decoding in transit turned into spaces, as
                        // FromBase64String would reject spaces.
                        res.Data = res.Data.Replace(' ', '+');
                        MemoryStream stream = new MemoryStream(Convert.FromBase64String(res.Data));
                        byte[] buffer = stream.ToArray();
                        try
                        {
                            if (!Directory.Exists(folderName))
                            {
                                Directory.CreateDirectory(folderName);
                            }
                            File.Create(strPath).Close();
                            using (FileStream fs = new FileStream(strPath, FileMode.Create, FileAccess.Write))
                            {
                                fs.Write(buffer, 0, buffer.Length);
                                fs.Flush();
                            }

                            // The written file is loaded into a Spire.Pdf PdfDocument, then handed
                            // to the shell to open in the default PDF program.
                            PdfDocument doc = new PdfDocument();
                            doc.LoadFromFile(strPath);
                            Process.Start(strPath);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        stream.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.DoFailed") + " " + res.Message);
                    }
                }
                else
                {
                    // Shown when no row is checked.
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the file writing, such as parsing IsSelected or posting
                // the request.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public void Query(string type)
        {
            try
            {
                // parameters holds the values for the ? placeholders, in the exact order their
                // clauses are appended to sql. The placeholders are positional, so a new clause
                // must add its value at the same point.
                var parameters = new List<object>();
                string sql = "";
                // Always present: keeps orders whose channel has TYPE 1 or no channel row at all.
                // The empty-filter test further down strips this exact text, so any change here
                // needs the same change there.
                sql += " and ( PC.TYPE = 1 or pc.type is null )";

                if (DataExpressModel != null)
                {
                    List<string> selectedExperess = DataExpressModel.Where(i => i.IsSelected).Select(i => i.Code).ToList();

                    // An empty selection, or a selected entry with a null Code, disables the
                    // channel filter. For selected codes A and B the clause becomes
                    // o.express_model_code in (?,?), with A and B appended to parameters and the
                    // leading comma dropped by Substring(1).
                    if (selectedExperess.Count > 0 && !selectedExperess.Contains(null))
                    {
                        string inCause = "";

                        foreach (var item in selectedExperess)
                        {
                            parameters.Add(item);
                            inCause += ",?";
                        }

                        sql += string.Format(@"and o.express_model_code in ({0}) ", inCause.Substring(1));
                    }
                }


                // Splits on runs of whitespace and drops blank pieces. Text holding W1, two
                // spaces, W2, a newline, W3 and a trailing space yields W1, W2 and W3.
                List<string> numbers = new List<string>();
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    foreach (var item in Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            var number = item.ToString().Trim();
                            numbers.Add(number);
                        }
                    }
                }
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // Each getOracleSQLLike call gets the same numbers, one column name and
                        // the shared parameters list. The six results are OR-ed, so a number found
                        // in any one of the six columns matches the order.
                        sql += string.Format(@"and ({0} or  {1}  or  {2} or {3} or {4} or {5}) ", Include.SqlUtils.getOracleSQLLike(numbers, "o.waybill_num", parameters), Include.SqlUtils.getOracleSQLLike(numbers, "o.tracking_Num", parameters), Include.SqlUtils.getOracleSQLLike(numbers, "o.refer_num", parameters), Include.SqlUtils.getOracleSQLLike(numbers, "o.telrebex_num", parameters), Include.SqlUtils.getOracleSQLLike(numbers, "OT.LADING_NUM", parameters), Include.SqlUtils.getOracleSQLLike(numbers, "OT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0})", Include.SqlUtils.getOracleSQLLike(numbers, "o.waybill_num", parameters));
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0}) ", Include.SqlUtils.getOracleSQLLike(numbers, "o.tracking_Num", parameters));
                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0})", Include.SqlUtils.getOracleSQLLike(numbers, "o.refer_num", parameters));
                    }
                }
                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0})", Include.SqlUtils.getOracleSQLLike(numbers, "o.telrebex_num", parameters));
                    }
                }
                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0})", Include.SqlUtils.getOracleSQLLike(numbers, "OT.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sql += string.Format(@"and ({0})", Include.SqlUtils.getOracleSQLLike(numbers, "OT.CONTAINER_NUM", parameters));
                    }
                }
                // Uses the name rather than ClientId. The trailing '%' makes the match a
                // case-insensitive prefix match.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add(ClientName);
                    sql += " and upper(c.name) like upper( ? ||'%') ";
                }

                // Exact match on the stored destination code, not on the country name selected as
                // DES.
                if (!string.IsNullOrEmpty(DesCode))
                {
                    parameters.Add(DesCode);
                    sql += " and o.des=?  ";
                }

                if (DeliveryType != null)
                {
                    parameters.Add(DeliveryType);
                    sql += @"  and o.DELIVERY_TYPE = ? ";
                }

                // Blank text and the localized None text both mean no manager filter.
                if (!string.IsNullOrWhiteSpace(Managerment) && !Managerment.Equals(Language.Get("Lang.None")))
                {
                    parameters.Add(Managerment);
                    sql += @"  AND O.MANAGER_NAME = ?";
                }

                // A missing DataStatus list adds no status clause at all. An empty selection, or a
                // selection containing a null Value, excludes status 70. Otherwise the selected
                // values become an o.status IN list, and then status 70 rows appear only if 70
                // itself is selected.
                if (DataStatus != null)
                {
                    List<int?> selectedStatus = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (selectedStatus.Count > 0)
                    {
                        if (!selectedStatus.Contains(null))
                        {
                            string inCause = "";

                            foreach (var item in selectedStatus)
                            {
                                parameters.Add(item);
                                inCause += ",?";
                            }
                            if (!inCause.Contains(Language.Get("Lang.None")))
                            {
                                sql += string.Format(@"and o.status in ({0}) ", inCause.Substring(1));
                            }
                        }
                        else
                        {
                            sql += string.Format(@"and o.status != 70 ");    //不包含取消单
                        }
                    }
                    else
                    {
                        sql += string.Format(@"and o.status != 70 ");    //不包含取消单
                    }

                }

                // Dates are sent as invariant-culture text matching the to_date mask, and trunc
                // drops the time from STORAGE_DATE. An end bound at midnight therefore still
                // includes orders stored later that day, but a begin bound with a time after
                // midnight excludes its own day.
                if (CheckInBeginDate != null)
                {
                    var res = CheckInBeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(res);
                    sql += "and trunc(o.STORAGE_DATE) >= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";
                }
                if (CheckInEndDate != null)
                {
                    var res = CheckInEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(res);
                    sql += " and trunc(o.STORAGE_DATE) <= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";
                }
                // Out dates follow the same rules as the check-in dates, applied to o.out_date.
                if (CheckOutBeginDate != null)
                {
                    var res = CheckOutBeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                    parameters.Add(res);
                    sql += " and trunc(o.out_date) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                }
                if (CheckOutEndDate != null)
                {
                    var res = CheckOutEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(res);
                    sql += " and trunc(o.out_date) <= to_date(?,'YYYY-MM-DD HH24:MI:SS') ";
                }

                // Detects a search with no user filter. After the fixed channel clause and the
                // status != 70 default are removed, nothing may remain, and then only orders
                // created in the last 30 days of database time are loaded. Any user filter,
                // including an explicit status choice, lifts this limit.
                if (sql.Replace(" and ( PC.TYPE = 1 or pc.type is null )", "").Replace("and o.status != 70 ", "") == "")
                {
                    sql += string.Format(@" AND TRUNC(o.CREATE_DATE)>SYSDATE-30 ");//默认查当月
                }

                // New search: the window starts at PageCount with RowsEnd 0, and the completion
                // handler replaces the table.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }

                // Append: the old start becomes the end and the start grows by 5000. Starting from
                // 5000/0, one call gives 10000/5000 and the next gives 15000/10000, while the
                // completion handler appends each batch to the table.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }


                // The filters replace {0} inside the full select. CC sums T_COST per order, and
                // OFF sums T_ORDER_FEE amounts with IS_PAYMENT = 1. An order of 500 with cost 320
                // and 200 paid gets GROSS_PROFIT 180 and NO_PAYMENT_FEE 300. Without matching cost
                // or paid rows, those columns come out null. CCC takes one country name per code
                // through MIN, so a code with several rows does not duplicate the order.
                var cols = string.Format(@"SELECT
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
                                                              O.WEIGHT,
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
                                                            WHERE 1=1 {0} order by o.create_date desc
                                                            ", sql);
                sql += string.Format(@" order by o.id desc ");
                // SqlUtils.ConvertSql receives the composed select and the current PageArgument
                // window and returns the text that is run. An empty return skips loading
                // altogether.
                string QuerySql = SqlUtils.ConvertSql(string.Format(cols, sql), PageArgument.RowsStart, PageArgument.RowsEnd);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A new search clears the old rows before the worker starts, so the grid is
                    // already empty while the query runs.
                    if (type == "1")
                    {
                        DataTable?.Clear();
                    }
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.IsLoading = true;
                            // If the query throws, its message is shown and e.Result stays null.
                            // The completion handler then keeps the current table and its totals.
                            var result = DataRequest.Query(QuerySql, parameters.ToArray(), row: DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = result;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        var result = (DataTable)e.Result;
                        if (result != null)
                        {
                            // A type other than "1" or "2" with an existing table discards the
                            // fetched rows but still recomputes the count and totals below.
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = result;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow row in result.Rows)
                                {
                                    // Rows are copied by ItemArray because a DataRow from the
                                    // result table cannot be added to another table directly.
                                    DataTable.Rows.Add(row.ItemArray);
                                }
                            }
                            // Count and totals cover every row now held, including appended
                            // batches. Two batches of 5000 rows give TotalCount 10000, and the
                            // sums run over all of them.
                            this.TotalCount = DataTable.Rows.Count;
                            TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());
                        }
                        this.IsLoading = false;
                    };

                    backgroundWorker.RunWorkerAsync();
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
            // Modal client picker. On a true result it copies the chosen id and name, and the name
            // becomes the filter for the next Query.
            ClientSelectWindow win = new ClientSelectWindow();
            var result = win.ShowDialog();

            if (result == true)
            {
                ClientId = Converter.Convert<int?>(win.ClientId);
                ClientName = win.ClientName;
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            try
            {
                // A null Id opens the editor for a new order. A saved result reruns the full
                // search with "1", not a single-row refresh, since the new order has no row yet.
                OrderDetailWindow win = new OrderDetailWindow();
                OrderDetailWindowViewModel viewModel = win.DataContext as OrderDetailWindowViewModel;
                //加载模型数据
                viewModel.Id = null;

                var result = win.ShowDialog();

                if (result == true)
                {
                    Query("1");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Update()
        {
            try
            {
                // The editor gets the current row's ID. On a true result only that row is re-read
                // through RefreshSingleLine, and the page totals keep their old sums.
                int? id = null;
                if (Row != null)
                {
                    id = Converter.Convert<int?>(Row["ID"]);
                    OrderDetailWindow win = new OrderDetailWindow();
                    OrderDetailWindowViewModel viewModel = win.DataContext as OrderDetailWindowViewModel;
                    //加载模型数据
                    viewModel.Id = Converter.Convert<int?>(id);

                    var result = win.ShowDialog();

                    if (result == true)
                    {
                        List<long?> ids = new List<long?>();
                        ids.Add(Converter.Convert<long?>(id));
                        RefreshSingleLine(ids);
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            try
            {
                // IDs come from the checked rows, not from Row, so several orders can be deleted
                // at once.
                List<string> ids = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count > 0)
                {
                    // Nothing is sent unless the user confirms with OK.
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<long> selectedIds = new List<long>();

                        foreach (string id in ids)
                        {
                            // long.Parse throws on an ID that is not numeric text, and the outer
                            // catch reports it before any request is sent.
                            selectedIds.Add(long.Parse(id.ToString()));
                        }

                        var json = JsonConvert.SerializeObject(selectedIds);

                        // Posts the id list as a JSON array of numbers, for example [12,15].
                        var result = DataRequest.Post<int?>("/order/deleteOfStatusById", json, 300000);

                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            // A successful delete reloads from the first window, so appended
                            // batches and Keep or Remove edits are lost.
                            Query("1");
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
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
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Export(DataGrid grid)
        {
            // Nothing to export until a query has produced columns.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }
            //列
            var id = (string)grid.GetValue(ColumnManager.IdProperty);
            var model = SerializeUtils.Deserialize<ColumnSettingModel>();
            var cols = new List<Column>();
            if (model != null && id != null && model.Setting.ContainsKey(id))
            {
                cols = model.Setting[id];
            }
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();

            foreach (var item in cols)
            {
                // Saved headers are compared with localized texts. The state and fee-release
                // columns get a converter that maps their codes through ResourceUtils.Status, and
                // every other header is exported under its saved binding path.
                if (item.Header.Equals(Language.Get("Lang.State")))
                {
                    columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", converter: (value) => ResourceUtils.Status("Order", value)));
                }
                else if (item.Header.Equals(Language.Get("Lang.FeeReleaseStatus")))
                {
                    columns.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeReleaseStatus"), "IS_PUBLISH", converter: (value) => ResourceUtils.Status("OrderFeeStatus", value)));
                }
                else
                {
                    columns.Add(new ExcelGridTextColumn(item.Header, item.Path));
                }
            }

            // Default layout, used when no saved column setting applies. STATUS and IS_PUBLISH get
            // the same converters as above.
            if (columns.Count.Equals(0))
            {
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Creator"), "CREATE_USER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ModificationTime"), "MODIFY_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));

                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TelrebexNum"), "TELREBEX_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TrackNumber"), "TRACKING_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Product"), "PRODUCT_CHANNEL_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", converter: (value) => ResourceUtils.Status("Order", value)));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.StartStation"), "DEPARTURE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DeliveryType"), "DELIVERY_TYPE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Recipient"), "RECEIVER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalFee"), "TOTAL_AMOUNT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalCost"), "TOTAL_COST"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.GrossProfit"), "GROSS_PROFIT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PreWeight"), "WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealWeight3"), "ACTUAL_WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ScaleWeight"), "SCALE_WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.VolumetricWeight"), "VOLUMETRIC_WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PreVolume"), "VOLUME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealVolume"), "ACTUAL_VOLUME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PrePieces"), "PIECES"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealPieces"), "ACTUAL_PIECES"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CheckInDate"), "STORAGE_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsType"), "ITEM_TYPE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SpecialProducts"), "SPECIAL_GOODS"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.ServiceProviderName"), "SERVICE_PROVIDER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.LadingNum"), "LADING_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.ContainerNum"), "CONTAINER_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.ETD"), "ETD"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.ETA"), "ETA"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.TwoETD"), "TWO_ETD"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.TwoETA"), "TWO_ETA"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.TwoCarrier"), "TWO_CARRIER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.Vessel"), "VESSEL"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.Voyage"), "VOYAGE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.CheckLink"), "CHECK_LINK"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.PickupDate"), "PICKUP_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.DemolitionDate"), "DEMOLITION_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.DeliveryDate"), "DELIVERY_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.Pod"), "POD"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderTracking.DeliveryExpress"), "DELIVERY_EXPRESS"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TelrebexReservationNum"), "RESERVATION_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TelrebexDepot"), "TELREBEX_WAREHOUSING_CODE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.receiverPostcode"), "RECEIVER_POSTCODE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsPickUp"), "IS_PICK_UP"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeReleaseStatus"), "IS_PUBLISH", converter: (value) => ResourceUtils.Status("OrderFeeStatus", value)));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsPayMentFee"), "TOTAL_PAYMENT_FEE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.NoPayMentFee"), "NO_PAYMENT_FEE"));

            }

            // The export window opens non-modally with the whole DataTable, checked or not, and
            // the chosen columns.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.Order");
            win.Show();
        }

        /// <summary>
        /// 导出明细
        /// </summary>
        private void ExportDetail()
        {
            try
            {
                // Only checked rows are sent. A parse failure on IsSelected is reported by the
                // outer catch.
                List<string> ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Serializes the IDs as strings, for example ["12","15"], unlike Delete, which
                // sends numbers.
                var json = JsonConvert.SerializeObject(ids);

                BackgroundWorker backgroundWorker = new BackgroundWorker();

                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        this.IsLoading = true;
                        var res = DataRequest.Post<object>("/order/downloadExecl", json, 300000);
                        e.Result = res;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };

                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    var res = (Common.Result<object>)e.Result;
                    this.IsLoading = false;
                    if (res == null)
                    {
                        return;
                    }
                    if (res.Status == "success")
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = Language.Get("Lang.characters.3");
                        sfd.RestoreDirectory = true;
                        // The default name has no random part, so repeated downloads on the same
                        // day propose the same name.
                        sfd.FileName = "OrderData-" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx";
                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The base64 payload is decoded and replaces any existing file at the
                            // chosen path.
                            byte[] data = Convert.FromBase64String((string)res.Data);
                            if (File.Exists(sfd.FileName))
                            {
                                File.Delete(sfd.FileName);
                            }
                            File.WriteAllBytes(sfd.FileName, data);
                            if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                System.Diagnostics.Process.Start(sfd.FileName);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + res.Message);
                    }
                };

                backgroundWorker.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 导出FBA订单明细
        /// </summary>
        private void ExportTelrebexOrderDetail()
        {
            try
            {
                List<string> ids = DataTable.AsEnumerable().Where(i => System.Boolean.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The choice is matched against the localized sea and air template texts. Anything
                // else, including no choice, sends a null downLoadType.
                int? downLoadType = null;
                if (SelectedDownLoadTemplate == Language.Get("Lang.SeaTempalteDownload"))
                {
                    downLoadType = 1;
                }
                else if (SelectedDownLoadTemplate == Language.Get("Lang.AirTempalteDownload"))
                {
                    downLoadType = 2;
                }

                // The JSON object has selectedIds, the string IDs, and downLoadType, which is 1, 2
                // or null.
                var selectedData = new
                {
                    selectedIds = ids,
                    downLoadType = downLoadType
                };

                var json = JsonConvert.SerializeObject(selectedData);

                BackgroundWorker backgroundWorker = new BackgroundWorker();

                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        this.IsLoading = true;
                        var res = DataRequest.Post<object>("/order/telrebexDownloadExecl", json, 300000);
                        e.Result = res;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };

                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    var res = (Common.Result<object>)e.Result;
                    this.IsLoading = false;
                    if (res == null)
                    {
                        return;
                    }
                    if (res.Status == "success")
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = Language.Get("Lang.characters.3");
                        sfd.RestoreDirectory = true;
                        // The response is saved under a .zip default name, while the dialog filter
                        // text is the same localized value used for the .xlsx exports.
                        sfd.FileName = "OrderData-" + DateTime.Now.ToString("yyyyMMdd") + ".zip";
                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            byte[] data = Convert.FromBase64String((string)res.Data);
                            if (File.Exists(sfd.FileName))
                            {
                                File.Delete(sfd.FileName);
                            }
                            File.WriteAllBytes(sfd.FileName, data);
                            if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                System.Diagnostics.Process.Start(sfd.FileName);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + res.Message);
                    }
                };

                backgroundWorker.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 刷新单行
        /// </summary>
        /// <param name="orderIds"></param>
        private void RefreshSingleLine(List<long?> orderIds)
        {
            try
            {
                // For each grid row, compares its ID with every requested id, and a match costs
                // one database query. The page totals and TotalCount are left as they were.
                foreach (DataRow row in DataTable.Rows)
                {
                    var rowOrderId = Converter.Convert<long?>(row["ID"]);
                    foreach (var orderId in orderIds)
                    {
                        // Null ids never match and are skipped.
                        if (orderId != null)
                        {
                            Dictionary<string, dynamic> orderDic;
                            if (orderId == rowOrderId)
                            {
                                orderDic = queryOrderById(rowOrderId);

                                // A null result, which queryOrderById returns on any failure,
                                // leaves the row unchanged.
                                if (orderDic != null)
                                {
                                    // Only the columns assigned below are refreshed, and the
                                    // others keep their values from the last Query. The keys are
                                    // aliases from the select in queryOrderById, so a renamed
                                    // alias there must be renamed here, or the dictionary lookup
                                    // throws and the outer catch rethrows it.
                                    row["DEPARTURE"] = orderDic["DEPARTURE"];
                                    row["REFER_NUM"] = orderDic["REFER_NUM"];
                                    row["TELREBEX_WAREHOUSING_CODE"] = orderDic["TELREBEX_WAREHOUSING_CODE"];
                                    row["PRODUCT_CHANNEL_CODE"] = orderDic["PRODUCT_CHANNEL_CODE"];
                                    row["PRODUCT_CHANNEL_NAME"] = orderDic["PRODUCT_CHANNEL_NAME"];
                                    row["SENDER_NAME"] = orderDic["SENDER_NAME"];
                                    row["SENDER_ADDR"] = orderDic["SENDER_ADDR"];
                                    row["SENDER_EMAIL"] = orderDic["SENDER_EMAIL"];
                                    row["SENDER_PHONE"] = orderDic["SENDER_PHONE"];
                                    row["SENDER_EMAIL"] = orderDic["SENDER_EMAIL"];
                                    row["SENDER_UNIT"] = orderDic["SENDER_UNIT"];
                                    row["DES"] = orderDic["DES"];
                                    row["PIECES"] = orderDic["PIECES"];
                                    row["ACTUAL_PIECES"] = orderDic["ACTUAL_PIECES"];
                                    row["WEIGHT"] = orderDic["WEIGHT"];
                                    row["ACTUAL_WEIGHT"] = orderDic["ACTUAL_WEIGHT"];
                                    row["SCALE_WEIGHT"] = orderDic["SCALE_WEIGHT"];
                                    row["VOLUMETRIC_WEIGHT"] = orderDic["VOLUMETRIC_WEIGHT"];
                                    row["LENGTH"] = orderDic["LENGTH"];
                                    row["WIDTH"] = orderDic["WIDTH"];
                                    row["HEIGHT"] = orderDic["HEIGHT"];
                                    row["ACTUAL_LENGTH"] = orderDic["ACTUAL_LENGTH"];
                                    row["ACTUAL_WIDTH"] = orderDic["ACTUAL_WIDTH"];
                                    row["ACTUAL_HEIGHT"] = orderDic["ACTUAL_HEIGHT"];
                                    row["VOLUME"] = orderDic["VOLUME"];
                                    row["ACTUAL_VOLUME"] = orderDic["ACTUAL_VOLUME"];
                                    row["TOTAL_AMOUNT"] = orderDic["TOTAL_AMOUNT"];
                                    row["IS_TAX"] = orderDic["IS_TAX"];
                                    row["IS_CUSTOMS"] = orderDic["IS_CUSTOMS"];
                                    row["IS_PUBLISH"] = orderDic["IS_PUBLISH"];
                                    row["CUSTOMS_NUM"] = orderDic["CUSTOMS_NUM"];
                                    row["RECEIVER_NAME"] = orderDic["RECEIVER_NAME"];
                                    row["RECEIVER_UNIT"] = orderDic["RECEIVER_UNIT"];
                                    row["RECEIVER_ADDR"] = orderDic["RECEIVER_ADDR"];
                                    row["RECEIVER_CITY"] = orderDic["RECEIVER_CITY"];
                                    row["RECEIVER_POSTCODE"] = orderDic["RECEIVER_POSTCODE"];
                                    row["RECEIVER_PROVINCE"] = orderDic["RECEIVER_PROVINCE"];
                                    row["RECEIVER_PHONE"] = orderDic["RECEIVER_PHONE"];
                                    row["RECEIVER_EMAIL"] = orderDic["RECEIVER_EMAIL"];
                                    row["STATUS"] = orderDic["STATUS"];
                                    row["MEMO"] = orderDic["MEMO"];
                                    row["TRACKING_NUM"] = orderDic["TRACKING_NUM"];
                                    row["DES_TYPE"] = orderDic["DES_TYPE"];
                                    row["TERMS"] = orderDic["TERMS"];
                                    row["ITEM_TYPE"] = orderDic["ITEM_TYPE"];
                                    row["SPECIAL_GOODS"] = orderDic["SPECIAL_GOODS"];
                                    row["OUT_DATE"] = orderDic["OUT_DATE"];
                                    row["IS_PICK_UP"] = orderDic["IS_PICK_UP"];
                                    row["STORAGE_DATE"] = orderDic["STORAGE_DATE"];
                                    row["OPER_MEMO"] = orderDic["OPER_MEMO"];
                                    row["TELREBEX_NUM"] = orderDic["TELREBEX_NUM"];
                                    row["RESERVATION_NUM"] = orderDic["RESERVATION_NUM"];
                                    row["DELIVERY_TYPE"] = orderDic["DELIVERY_TYPE"];
                                    row["CLIENT_NAME"] = orderDic["CLIENT_NAME"];
                                    row["MANAGER_NAME"] = orderDic["MANAGER_NAME"];
                                    row["AUTH_ID"] = orderDic["AUTH_ID"];
                                    row["SERVICE_PROVIDER_NAME"] = orderDic["SERVICE_PROVIDER_NAME"];

                                    row["POD"] = orderDic["POD"];
                                    row["DELIVERY_EXPRESS"] = orderDic["DELIVERY_EXPRESS"];
                                    row["ORDER_TRACKING_ID"] = orderDic["ORDER_TRACKING_ID"];
                                    row["LADING_NUM"] = orderDic["LADING_NUM"];
                                    row["CONTAINER_NUM"] = orderDic["CONTAINER_NUM"];
                                    row["ETD"] = orderDic["ETD"];
                                    row["ETA"] = orderDic["ETA"];
                                    row["TWO_CARRIER"] = orderDic["TWO_CARRIER"];
                                    row["PICKUP_DATE"] = orderDic["PICKUP_DATE"];
                                    row["CHECK_LINK"] = orderDic["CHECK_LINK"];
                                    row["VESSEL"] = orderDic["VESSEL"];
                                    row["VOYAGE"] = orderDic["VOYAGE"];
                                    row["ORDER_TRACKING_MEMO"] = orderDic["ORDER_TRACKING_MEMO"];

                                    row["TOTAL_COST"] = orderDic["TOTAL_COST"];
                                    row["TOTAL_PAYMENT_FEE"] = orderDic["TOTAL_PAYMENT_FEE"];
                                    row["NO_PAYMENT_FEE"] = orderDic["NO_PAYMENT_FEE"];
                                    row["GROSS_PROFIT"] = orderDic["GROSS_PROFIT"];
                                    row["IS_MY_CREATED"] = orderDic["IS_MY_CREATED"];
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
        /// 更据ID查询订单
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        private Dictionary<string, dynamic> queryOrderById(long? orderId)
        {
            try
            {
                // Same column list and joins as the select in Query, so every alias
                // RefreshSingleLine copies exists in the result. The id is formatted straight into
                // the text instead of being bound as a parameter.
                var sql = string.Format(@"SELECT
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
                                                              O.WEIGHT,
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

                // Any exception from the query becomes a null return, which callers treat as
                // nothing to refresh.
                return DataRequest.QueryDictionary(sql);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// 查询目的地更改查询产品
        /// </summary>
        private void DesSelectionChanged()
        {
            // Without a destination code, no country filter is added and every active TYPE 1
            // channel linked to an active country row is listed.
            string appendSql = "";
            var parameters = new List<object>();

            if (!string.IsNullOrEmpty(DesCode))
            {
                appendSql = " AND C.CODE = ? ";
                parameters.Add(DesCode);
            }

            try
            {
                // Lists active channels (STATUS = 1) of TYPE 1, formatted in as {1}, that have an
                // active country link. When a code is given, the linked country must have that
                // CODE.
                var query = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.TYPE = {1}  AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1   {0} ) ", appendSql, 1);
                System.Data.DataTable dataTable = Include.DataAccess.DataRequest.Query(query, parameters.ToArray());

                // Both branches replace DataExpressModel with a new collection, so earlier
                // selections are lost, and no match leaves an empty list, which Query treats as no
                // channel filter.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    DataExpressModel = new ObservableCollection<ExpressModel>();

                    foreach (DataRow item in dataTable.Rows)
                    {
                        // Each row becomes a new ExpressModel with IsSelected left at its default,
                        // so a fresh list starts with nothing chosen.
                        var model = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(item["ID"] == null ? null : item["ID"]),
                            Code = Converter.Convert<string>(item["CODE"] == null ? "" : item["CODE"]),
                            Name = Converter.Convert<string>(item["NAME"] == null ? "" : item["NAME"]),
                            DeliveryType = Converter.Convert<int?>(item["DELIVERY_TYPE"] == null ? 1 : item["DELIVERY_TYPE"])
                        };

                        DataExpressModel.Add(model);
                    }
                }
                else
                {
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        // list转ObservableCollection
        private void productListToObservableCollection(List<ExpressModel> list)
        {
            // A null list gives an empty collection instead of leaving DataExpressModel null.
            if (list == null)
            {
                DataExpressModel = new ObservableCollection<ExpressModel>();
                return;
            }

            DataExpressModel = new ObservableCollection<ExpressModel>();
            foreach (var item in list)
            {
                // Type 2 channels are left out, in line with Query, which only returns orders
                // whose channel has TYPE 1 or no channel row.
                if (item.Type != 2)
                {
                    DataExpressModel.Add(item);
                }
            }
        }
    }
}
