/*
 * Backs an order-tracking search screen. It turns the bound search fields into a parameterised SQL
 * filter, runs the query on a BackgroundWorker, and exposes the rows as DataTable along with
 * running totals of count, fee and weight. Query is the hub: BulkAdd calls it again after its
 * dialog succeeds, while RemoveSelectedItem and KeepSelectedItem trim the loaded rows and adjust
 * the same totals instead of querying again. Track reads the single current Row, while BulkAdd and
 * the trim commands read a per-row IsSelected column. The constructor sets button visibility from
 * user permissions and loads the status and product lists, and DesSelectionChanged later swaps the
 * product list that Query filters on.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Extensions;
using Common.Model;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Service;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// 订单跟踪查询
    /// </summary>
    public class OrderTrackManagementViewModel : NotificationObject
    {
        private string _selectionFormat = "";

        #region Command

        /// <summary>
        /// 所在地选择事件
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }

        /// <summary>
        /// 导出Excel
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 添加跟踪信息
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 删除订单信息
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 订单查询数据
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }

        /// <summary>
        /// 跟踪明细
        /// </summary>
        public DelegateCommand TrackCommand { get; private set; }

        /// <summary>
        /// 客户
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }

        /// <summary>
        /// 修改
        /// </summary>
        public DelegateCommand OrderInfoCommand { get; private set; }

        /// <summary>
        /// 双击
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// 批量增加跟踪明细
        /// </summary>
        public DelegateCommand BulkAddCommand { get; private set; }

        /// <summary>
        /// 移除选定项
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// 保留选定项
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        /// <summary>
        /// 所在地选择事件
        /// </summary>
        public DelegateCommand DesSelectionChangedCommand { get; private set; }

        /// <summary>
        /// 首页
        /// </summary>
        public DelegateCommand FirstPageCommand { get; private set; }

        /// <summary>
        /// 上一页
        /// </summary>
        public DelegateCommand PreviousPageCommand { get; private set; }

        /// <summary>
        ///下一页
        /// </summary>
        public DelegateCommand NextPageCommand { get; private set; }

        /// <summary>
        /// 尾页
        /// </summary>
        public DelegateCommand LastPageCommand { get; private set; }

        /// <summary>
        /// 每页数量选择事件
        /// </summary>
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        #endregion

        #region 配置File属性
        /// <summary>
        /// Size of the first row window. A fresh query (type "1") sets PageArgument.RowsStart to
        /// this value, while each later type "2" call moves the window by a fixed 5000, so changing
        /// this only affects the first batch.
        /// </summary>
        private int _pageCount = 5000;

        /// <summary>
        /// 配置选中列数目显示
        /// </summary>
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, unlike the paging
        /// and total properties further down.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
        }
        #endregion
        #region File属性

        #region 只显示30天
        /// <summary>
        /// 只显示30天
        /// </summary>
        private bool? _OnlyDisplay30Days = true;
        public bool? OnlyDisplay30Days
        {
            get { return _OnlyDisplay30Days; }
            set
            {
                _OnlyDisplay30Days = value;
                this.RaisePropertyChanged("OnlyDisplay30Days");
            }
        }
        #endregion

        #region DesCode 
        private string _desCode;
        /// <summary>
        /// DesCode 
        /// </summary>
        public string DesCode
        {
            get { return _desCode; }
            set
            {
                _desCode = value;
                this.RaisePropertyChanged("DesCode");
            }
        }
        #endregion

        #region HiddenManagermentCommand
        /// <summary>
        /// Starts VISIBLE. The constructor switches it to COLLAPSED for Q_Order users, because
        /// their manager filter is fixed to their own name and there is nothing left to choose.
        /// </summary>
        private string _sHiddenManagermentCommand;

        /// <summary>
        ///经办人可见性  如果拥有高级查询权限，会传导控制经办人是否可见
        /// </summary>
        public string IsHiddenManagermentCommand
        {
            get { return _sHiddenManagermentCommand; }
            set
            {
                _sHiddenManagermentCommand = value;
                this.RaisePropertyChanged("IsHiddenManagermentCommand");
            }
        }
        #endregion

        #region IsHiddenAddCommand
        /// <summary>
        /// 增加按钮是否可见
        /// </summary>
        private string _isHiddenAddCommand;
        /// <summary>
        /// Holds a VisibilityModel value as a string rather than a bool. The constructor starts it
        /// at COLLAPSED and sets it to VISIBLE only when the user holds the add-tracking
        /// permission.
        /// </summary>
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                this.RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        #endregion

        #region IsHiddenUpdateCommand
        /// <summary>
        /// IsHiddenUpdateCommand
        /// </summary>
        private string _isHiddenUpdateCommand;
        /// <summary>
        /// Same pattern as IsHiddenAddCommand, driven by the update-tracking permission.
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        #endregion

        #region IsHiddenDeleteCommand


        /// <summary>
        /// IsHiddenDeleteCommand
        /// </summary>
        private string _isHiddenDeleteCommand;
        /// <summary>
        /// Same pattern as IsHiddenAddCommand, driven by the delete-tracking permission.
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                this.RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        #endregion

        #region IsHiddenProductChannelTypeCommand
        /// <summary>
        /// IsHiddenProductChannelTypeCommand
        /// </summary>
        private string _isHiddenProductChannelTypeCommand;
        public string IsHiddenProductChannelTypeCommand
        {
            get { return _isHiddenProductChannelTypeCommand; }
            set
            {
                _isHiddenProductChannelTypeCommand = value;
                this.RaisePropertyChanged("IsHiddenProductChannelTypeCommand");
            }
        }
        #endregion

        #region ProductChannelType
        /// <summary>
        /// ProductChannelType
        /// </summary>
        private int? _productChannelType;
        public int? ProductChannelType
        {
            get { return _productChannelType; }
            set
            {
                _productChannelType = value;
                this.RaisePropertyChanged("ProductChannelType");
            }
        }
        #endregion

        #region IsLoading
        /// <summary>
        /// 获取或设置一个值，用以判断是否在加载数据
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Query sets this to true inside DoWork and back to false in RunWorkerCompleted, so it
        /// spans the background query. It is also cleared when the query failed and produced no
        /// table.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        #endregion

        #region SaveDes
        private IList<DestinationModel> _saveDes;

        /// <summary>
        /// 保存地址
        /// </summary>
        public IList<DestinationModel> SaveDes
        {
            get { return _saveDes; }
            set
            {
                _saveDes = value;
                this.RaisePropertyChanged("SaveDes");
            }
        }
        #endregion

        #region DesList

        private IList<DestinationModel> _desList;
        /// <summary>
        /// 地址查询
        /// </summary>
        public IList<DestinationModel> DesList
        {
            get { return _desList; }
            set
            {
                _desList = value;
                this.RaisePropertyChanged("DesList");
            }
        }
        #endregion

        #region IsDropDownOpen
        private bool _isDropDownOpen;

        /// <summary>
        /// 配置空框
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                this.RaisePropertyChanged("IsDropDownOpen");
            }
        }
        #endregion

        #region DataTable
        /// <summary>
        /// Query replaces this table on a fresh search or when nothing is loaded, and appends to it
        /// on a type "2" search. KeepSelectedItem also replaces it, and RemoveSelectedItem trims it
        /// in place. The Total* properties are updated alongside it on each of these paths.
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// 订单跟踪数据
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }
        #endregion

        #region Row

        /// <summary>
        /// Single current row bound from the grid. Track reads its ID column, while BulkAdd and the
        /// trim commands ignore it and work from the IsSelected column instead.
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// 当前选择行数据
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        #endregion

        #region ServiceProviderId
        public int? _serviceProviderId;
        /// <summary>
        /// 服务商id
        /// </summary>
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                this.RaisePropertyChanged("ServiceProviderId");
            }
        }
        #endregion

        #region ExpressModelCode
        public string _expressModelCode;

        /// <summary>
        /// 快速模式主键
        /// </summary>
        public string ExpressModelCode
        {
            get { return _expressModelCode; }
            set
            {
                _expressModelCode = value;
                this.RaisePropertyChanged("ExpressModelCode");
            }
        }
        #endregion

        #region ClientName
        /// <summary>
        /// Query filters on this text with an exact match on c.name. An edited name that matches no
        /// client therefore returns no rows, whatever ClientId holds.
        /// </summary>
        public string _clientName;

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        #endregion

        #region ClientId
        public int? _clientId;

        /// <summary>
        /// 客户id
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        #endregion

        #region Mixing
        public bool _mixing = true;

        /// <summary>
        /// 包含合箱
        /// </summary>
        public bool Mixing
        {
            get { return _mixing; }
            set
            {
                _mixing = value;
                this.RaisePropertyChanged("Mixing");
            }
        }
        #endregion

        #region WaybillNumber
        public bool _waybillNumber;

        /// <summary>
        /// 运单
        /// </summary>
        public bool WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }
        #endregion

        #region Transfernumber
        public bool _transfernumber;

        /// <summary>
        /// 托运单
        /// </summary>
        public bool Transfernumber
        {
            get { return _transfernumber; }
            set
            {
                _transfernumber = value;
                this.RaisePropertyChanged("Transfernumber");
            }
        }
        #endregion

        #region NumberType
        /// <summary>
        /// 运单号类型
        /// </summary>
        private int _numberType;
        /// <summary>
        /// Chooses which number columns Query searches: 0 waybill_num, 1 tracking_Num, 2 all six
        /// columns at once, 3 refer_num, 4 telrebex_num, 5 OT.LADING_NUM, 6 OT.CONTAINER_NUM. Any
        /// other value adds no number filter.
        /// </summary>
        public int NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                this.RaisePropertyChanged("NumberType");
            }
        }
        #endregion

        #region Number

        public string _number;

        /// <summary>
        /// 运单
        /// </summary>
        public string Number
        {
            // Free text holding one or more numbers separated by any whitespace, including line
            // breaks. Query splits it into separate values before matching.
            get { return _number; }
            set
            {
                _number = value;
                this.RaisePropertyChanged("Number");
            }
        }
        #endregion

        #region DateType

        /// <summary>
        /// Must equal one of the three literal case labels in Query, or no date filter applies. The
        /// default value selects the CREATE_DATE column.
        /// </summary>
        public string _dateType = "业务日期";

        /// <summary>
        /// 日期类型
        /// </summary>
        public string DateType
        {
            get { return _dateType; }
            set
            {
                _dateType = value;
                this.RaisePropertyChanged("DateType");
            }
        }
        #endregion

        #region StartTime
        /// <summary>
        /// Either bound may be null, which leaves that side of the date range open. Both bounds are
        /// compared with the truncated day of the column chosen by DateType.
        /// </summary>
        public DateTime? _startTime;

        /// <summary>
        ///开始时间
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }
        #endregion

        #region EndTime
        public DateTime? _endTime;

        /// <summary>
        /// 截至时间
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }
        #endregion

        #region Status
        /// <summary>
        /// 状态
        /// </summary>
        public int? _status;
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }
        #endregion

        #region DataExpressModel
        /// <summary>
        /// Product channels offered as filters. Query sends the codes of the items flagged
        /// IsSelected, and skips the product filter when any selected code is null.
        /// </summary>
        private ObservableCollection<ExpressModel> _dataExpressModel;

        /// <summary>
        /// 快速模式列表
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
        #endregion

        #region IsDropDownOpenTrack

        private bool _isDropDownOpenTrack;

        /// <summary>
        /// Can dropDown open
        /// </summary>
        public bool IsDropDownOpenTrack
        {
            get { return _isDropDownOpenTrack; }
            set
            {
                _isDropDownOpenTrack = value;
                this.RaisePropertyChanged("IsDropDownOpenTrack");
            }
        }
        #endregion

        #region DataTrack
        private DataTable _dataTrack;
        /// <summary>
        /// 跟踪明细数据
        /// </summary>
        public DataTable DataTrack
        {
            get { return _dataTrack; }
            set
            {
                _dataTrack = value;
                this.RaisePropertyChanged("DataTrack");
            }
        }
        #endregion

        #region DataStatus

        private IList<IntEntry> _dataStatus;

        /// <summary>
        /// 状态列表
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            // Order statuses with selection flags. Query turns an empty selection, or one
            // containing a null value, into a fixed status exclusion instead of an IN list.
            get { return _dataStatus; }
            set
            {
                _dataStatus = value;
                this.RaisePropertyChanged("dataStatus");
            }
        }
        #endregion

        #region TrackName
        private string _trackName = "";

        /// <summary>
        /// 跟踪名称
        /// </summary>
        public string TrackName
        {
            // Compared for exact equality with the local_info of each order's latest tracking
            // item. An empty value or the localized None label switches this filter off.
            get { return _trackName; }
            set
            {
                _trackName = value;
                this.RaisePropertyChanged("TrackName");
            }
        }
        #endregion

        #region Managerment
        private string _managerment;

        /// <summary>
        /// 经办人
        /// </summary>
        public string Managerment
        {
            // Free-text manager filter matched as a substring of o.manager_name and ignored when
            // it equals the localized All label. For Q_Order users the constructor sets it to
            // their own name, and Query filters by that name on c.manager_name instead.
            get { return _managerment; }
            set
            {
                _managerment = value;
                this.RaisePropertyChanged("Managerment");
            }
        }


        #endregion

        #region IsReadOnlyTextBox
        private bool? _isReadOnlyTextBox;

        /// <summary>
        /// 获取或设置用以判断文本框是否处于只读状态
        /// </summary>
        public bool? IsReadOnlyTextBox
        {
            get { return _isReadOnlyTextBox; }
            set
            {
                _isReadOnlyTextBox = value;
                this.RaisePropertyChanged("IsReadOnlyTextBox");
            }
        }
        #endregion

        #region 按模块网页类显示
        // 默据显示页面多少行
        private int _pageSize;

        /// <summary>
        /// 每页显示多少行
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                // Raises PropertyChanged only on a real change, so assigning the same value again
                // does not refresh bindings. CurrentPage, TotalPage and the total properties below
                // follow the same rule.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }


        private int _currentPage;

        /// <summary>
        /// 当前页码
        /// </summary>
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

        /// <summary>
        /// 总共多少页
        /// </summary>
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

        #endregion

        #region TotalWeight
        /// <summary>
        /// Query recomputes this with DataTable.Compute after each load. The trim commands adjust
        /// it row by row instead.
        /// </summary>
        private decimal? _totalWeight;

        /// <summary>
        /// 总重量
        /// </summary>
        public decimal? TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                if (_totalWeight != value)
                {
                    _totalWeight = value;
                    this.RaisePropertyChanged("TotalWeight");
                }
            }
        }
        #endregion

        #region TotalFee
        private decimal? _totalFee;

        /// <summary>
        /// 总运费
        /// </summary>
        public decimal? TotalFee
        {
            get { return _totalFee; }
            set
            {
                if (_totalFee != value)
                {
                    _totalFee = value;
                    this.RaisePropertyChanged("TotalFee");
                }
            }
        }
        #endregion

        #region TotalCount
        /// <summary>
        /// Counts the rows currently held in DataTable, not a server-side total. A type "2" query
        /// raises it by the number of appended rows.
        /// </summary>
        private int _totalCount;

        /// <summary>
        /// 总件数
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    this.RaisePropertyChanged("TotalCount");
                }
            }
        }
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// 订单跟踪查询
        /// </summary>
        public OrderTrackManagementViewModel()
        {
            // Add, update and delete buttons start collapsed and are shown one by one, only when
            // the user holds the matching localized permission name.
            IsHiddenManagermentCommand = VisibilityModel.VISIBLE;
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateTracking")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteTracking")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }

            // Q_Order limits the user to their own orders: the manager box is hidden and
            // Managerment is fixed to the user's name. This requires "Name" in
            // Application.Current.Properties, because a missing entry makes ToString throw.
            if (UserPermition.HasPermition("Q_Order"))
            {
                IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
                Managerment = Application.Current.Properties["Name"].ToString();
            }

            DataTrack = new OrderTracks().ProvideValue();
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            QueryCommand = new DelegateCommand<string>(Query);
            TrackCommand = new DelegateCommand(Track);
            ClientCommand = new DelegateCommand(Client);
            // Double-clicking a row runs the same Track handler as the tracking-detail button.
            MouseDoubleClickModifyCommand = new DelegateCommand(Track);
            BulkAddCommand = new DelegateCommand(BulkAdd);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            // Optional is set on each provider before ProvideValue is called, so the returned
            // lists are built with that setting in place.
            OrderStatus orderStatus = new OrderStatus();
            orderStatus.Optional = true;
            DataStatus = orderStatus.ProvideValue();
            ExpressProduct product = new ExpressProduct();
            product.Optional = true;
            var list = product.ProvideValue();
            // The provider result is cast straight to List<ExpressModel>, so any other runtime
            // type throws InvalidCastException here. The helper then drops items whose Type is 1.
            this.productListToObservableCollection((List<ExpressModel>)list);
            this.CurrentPage = 1; //显示当前页码
        }
        #endregion

        #region OrderInfo
        public void OrderInfo()
        {
            if (Row != null)
            {
                Converter.Convert<int?>(Row["ID"]);
                Converter.Convert<int?>(Row["CLIENT_ID"]);
                if (Row["WAYBILL_NUM"] != null)
                {
                    Row["WAYBILL_NUM"].ToString();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }


        public void Client()
        {
            // Modal client picker. On OK, ClientId and ClientName both take the chosen client; on
            // cancel, both keep their previous values.
            ClientSelectWindow win = new ClientSelectWindow();
            bool? result = win.ShowDialog();
            if (result == true)
            {
                ClientId = Converter.Convert<int?>(win.ClientId);
                ClientName = win.ClientName;
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Exports the loaded DataTable through a non-modal ExportWindow. It uses the column list
        /// saved for this grid's id, or a fixed default layout when no saved list applies.
        /// </summary>
        private void Export(DataGrid grid)
        {
            // Export has nothing to work with until a query has produced a table that has columns.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }

            // The grid's ColumnManager id is the key into the saved column settings. A null id,
            // missing settings or no entry for the id all leave the column list empty, which
            // triggers the default layout below.
            string id = (string)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel columnSetting = Common.Utils.SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (columnSetting != null && id != null && columnSetting.Setting.ContainsKey(id))
            {
                columns = columnSetting.Setting[id];
            }
            List<ExcelGridTextColumn> excelColumns = new List<ExcelGridTextColumn>();
            foreach (Column column in columns)
            {
                // The status column is recognised by its localized header. It is exported from
                // STATUS through a converter built on ResourceUtils.Status rather than as the raw
                // value; every other saved column keeps its own header and path.
                if (column.Header.Equals(Language.Get("Lang.State")))
                {
                    excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (value) => { return ResourceUtils.Status("Order", value); }));
                }
                else
                {
                    excelColumns.Add(new ExcelGridTextColumn(column.Header, column.Path));
                }
            }
            // Fallback of 18 fixed columns, used only when no saved layout produced any column.
            // Each field name is looked up as a DataTable column name.
            if (excelColumns.Count.Equals(0))
            {
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.NumberOfdaysOfStagnation"), "DAYS"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (value) => { return ResourceUtils.Status("Order", value); }));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OperationSite"), "SITE_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRACKING_NUM"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BusinessDate"), "CREATE_DATE"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.StorageDate"), "STORAGE_DATE"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OutDate"), "OUT_DATE"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "EXPRESS_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ServiceProvider"), "PROVIDER_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Client"), "CLIENT_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LastUpdateTime"), "TIME"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LastUpdatedLocation"), "LOCATION"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LatestTrackInformation"), "INFO"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LatestTrackLocalInformation"), "LOCAL_INFO"));
            }

            // Show rather than ShowDialog keeps this screen usable while the export window is
            // open.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = excelColumns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.Order");
            win.Show();
        }
        #endregion

        #region Query

        /// <summary>
        /// 订单跟踪查询
        /// </summary>
        public void Query(string type)
        {
            // Type "1" starts a fresh search and replaces the rows; type "2" fetches the next
            // window and appends it. Each filter adds SQL text with ? placeholders to query and
            // pushes its values into parameters at the same moment, so the placeholders and the
            // parameters must stay in the same order.
            try
            {
                var parameters = new List<object>();
                string query = "";
                string trackQuery = "";
                if (DataExpressModel != null)
                {
                    // Selected product codes become an IN list with one placeholder each; for
                    // example, two codes give "in (?,?)", with Substring(1) dropping the leading
                    // comma. A null code anywhere in the selection skips the product filter.
                    var Products = DataExpressModel.Where(i => i.IsSelected).Select(i => i.Code).ToList();
                    if (Products.Count > 0 && !Products.Contains(null))
                    {
                        string queryParam = "";
                        foreach (var model in Products)
                        {
                            parameters.Add(model);
                            queryParam += ",?";
                        }
                        query += string.Format("and o.express_model_code in ({0}) ", queryParam.Substring(1));
                    }
                }

                // The client filter uses the display name, not ClientId.
                if (!string.IsNullOrEmpty(ClientName) && ClientName != null)
                {
                    parameters.Add(ClientName);
                    query += " and c.name=?  ";
                }
                // Number is split on runs of whitespace, so "A1  B2", a newline and "C3" give A1,
                // B2 and C3. Blank pieces are skipped.
                var numberList = new List<string>(); //按新SQL改写
                if (!String.IsNullOrWhiteSpace(Number))
                {
                    foreach (var item in System.Text.RegularExpressions.Regex.Split(Number, @"\s{1,}",
                        RegexOptions.IgnoreCase))
                    {
                        if (!String.IsNullOrWhiteSpace(item))
                        {
                            var singNum = item.ToString().Trim();
                            numberList.Add(singNum);
                        }
                    }
                }
                // Type 2 ORs the like-matches across all six number columns. C# evaluates the six
                // getOracleSQLLike calls left to right, each receiving the same parameters list,
                // so their values line up with the order of the placeholders in the format string.
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query +=
                            String.Format(
                                "and ({0} or  {1}  or  {2} or {3} or {4} or {5}) "
                                , SqlUtils.getOracleSQLLike(numberList, "o.waybill_num", parameters)
                                , SqlUtils.getOracleSQLLike(numberList, "o.tracking_Num", parameters)
                                , SqlUtils.getOracleSQLLike(numberList, "o.refer_num", parameters)
                                , SqlUtils.getOracleSQLLike(numberList, "o.telrebex_num", parameters)
                                , SqlUtils.getOracleSQLLike(numberList, "OT.LADING_NUM", parameters)
                                , SqlUtils.getOracleSQLLike(numberList, "OT.CONTAINER_NUM", parameters)
                                );

                    }


                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // The single-column branches below differ only in the column name passed
                        // in. All of them use the same split numberList.
                        query += String.Format("and ({0})", SqlUtils.getOracleSQLLike(numberList, "o.waybill_num", parameters));

                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query += String.Format("and ({0}) ", SqlUtils.getOracleSQLLike(numberList, "o.tracking_Num", parameters));

                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query += String.Format("and ({0})", SqlUtils.getOracleSQLLike(numberList, "o.refer_num", parameters));

                    }
                }
                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query += String.Format("and ({0})", SqlUtils.getOracleSQLLike(numberList, "o.telrebex_num", parameters));
                    }
                }
                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query += String.Format("and ({0})", SqlUtils.getOracleSQLLike(numberList, "OT.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        query += String.Format("and ({0})", SqlUtils.getOracleSQLLike(numberList, "OT.CONTAINER_NUM", parameters));
                    }
                }
                if (!string.IsNullOrEmpty(DateType))
                {
                    switch (DateType)
                    {
                        // The three case labels are the only DateType values that produce a date
                        // filter; any other value adds nothing.
                        case "业务日期":
                            // StartTime and EndTime are sent as text in the same fixed pattern
                            // that to_date parses, whatever the current culture.
                            if (StartTime != null)
                            {
                                var start = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(start);
                                query += " and trunc(o.CREATE_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                var end = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(end);
                                query += " and trunc(o.CREATE_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;
                        // Same two bounds as the case above, applied to OUT_DATE.
                        case "出库日期":
                            if (StartTime != null)
                            {
                                var start = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(start);
                                query += " and trunc(o.OUT_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                var end = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(end);
                                query += " and trunc(o.OUT_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;

                        // Same two bounds again, applied to SIGN_DATE.
                        case "签收日期":
                            if (StartTime != null)
                            {
                                var start = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(start);
                                query += " and trunc(o.SIGN_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                var end = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(end);
                                query += " and trunc(o.SIGN_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;
                    }
                }
                // The destination filter compares the order's des code exactly, using the value
                // the destination picker bound to DesCode.
                if (!string.IsNullOrEmpty(DesCode))
                {
                    parameters.Add(DesCode);
                    query += " and o.des=?  ";
                }

                // Only the SQL text is added here. Its value is pushed at the very end, after all
                // other parameters, because trackQuery is placed after query in the final
                // statement.
                if (!string.IsNullOrEmpty(TrackName) && TrackName != Language.Get("Lang.None"))
                {
                    trackQuery += " and a.local_info = ?";
                }
                if (DataStatus != null)
                {
                    // When no status is selected, or the selection contains null, the query
                    // excludes status codes 70, 10, 11 and 12. Otherwise it adds one placeholder
                    // per selected value.
                    var statusCode = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (statusCode.Count > 0)
                    {
                        if (!statusCode.Contains(null))
                        {
                            string queryParam = "";
                            foreach (var model in statusCode)
                            {
                                parameters.Add(model);
                                queryParam += ",?";
                            }
                            if (!queryParam.Contains(Language.Get("Lang.None")))
                            {
                                query += string.Format("and o.status in ({0}) ", queryParam.Substring(1));
                            }
                        }
                        else  //增加未知时为空选项使该项查询匹配
                        {
                            query += string.Format("and o.status not in (70,10,11,12) ");
                        }
                    }
                    else
                    {
                        query += string.Format("and o.status not in (70,10,11,12) ");
                    }
                }

                // Q_Order users are limited to clients whose manager_name equals their own name,
                // and their Managerment text is then not used. Other users get a substring match
                // on the order's manager_name.
                if (UserPermition.HasPermition("Q_Order"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    query += " and ( c.manager_name = ? )";
                }
                else if (!string.IsNullOrEmpty(Managerment) && !Managerment.Equals(Language.Get("Lang.All")))
                {
                    parameters.Add(Managerment);
                    query += string.Format("and o.manager_name like '%'||?||'%'");
                }
                //默认查询30天
                if (query.Replace("and o.status not in (70,10,11,12)", "").Trim() == "")
                {
                    // Reached only when no filter other than the default status exclusion was
                    // added, so an otherwise unfiltered search is capped at orders created in the
                    // last 30 days. Any other filter lifts the cap, and that includes the Q_Order
                    // manager filter, which is always present for those users.
                    query += string.Format(" AND TRUNC(o.CREATE_DATE)>SYSDATE-30 ");
                }
                // Appended after the 30-day check, so it never counts as a user filter when
                // deciding whether to apply the cap.
                query += " and ( m.TYPE = 2 )";
                if (trackQuery != "")
                {
                    parameters.Add(TrackName);
                }

                // Example with PageCount 5000: type "1" sets RowsStart to 5000 and RowsEnd to 0.
                // Each type "2" call then gives (10000, 5000), (15000, 10000) and so on; these are
                // the bounds ConvertSql receives.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }
                // The inner select applies {0} and joins each order to its latest tracking item
                // (row_number by time descending, rn = 1); the inner join drops orders that have
                // no tracking item. {1} then filters on that latest item. days is 0 for statuses
                // 50, 60 and 70, and otherwise the whole days since the latest item rounded up, so
                // 2.3 days gives 3. t_country is grouped by code, so each destination joins only
                // one name.
                string sql = String.Format(@"select *
                                                  from (select tmp.*,
                                                               decode(tmp.status,
                                                                      50,
                                                                      0,
                                                                      60,
                                                                      0,
                                                                      70,
                                                                      0,
                                                                      ceil(sysdate - a.time)) days,
                                                               a.time,
                                                               a.location,
                                                               a.info,
                                                               a.local_info
                                                          from (select o.status,
                                                                       o.id,
                                                                       o.client_id,
                                                                       o.scale_weight,
                                                                       o.total_amount,
                                                                       o.actual_weight,
                                                                       o.waybill_num,
                                                                       o.tracking_num,
                                                                       o.create_date,
                                                                       o.create_user,
                                                                       o.storage_date,
                                                                       o.sign_date,
                                                                       o.out_date,
                                                                       o.check_in_site as site_name,
                                                                       o.manager_name,
                                                                       m.name express_name,
                                                                       cc.name as des,
                                                                       c. name client_name,
                                                                       c.service_user_name,
                                                                       (select count(1)
                                                                          from t_package t
                                                                         where t.order_id = o.id) pnum
                                                                  from t_order o
                                                                  left join t_product_channel m
                                                                    on m.code = o.express_model_code
                                                                  left join t_client c
                                                                    on o.client_id = c.id
                                                                  left join t_order_tracking ot
                                                                    on ot.order_id = o.id
                                                                  left join (select c.code, min(c.cname) as name, count(*)
                                                                              from t_country c
                                                                             group by c.code
                                                                            having count(*) >= 1) cc
                                                                    on cc.code = o.des
                                                                 where 1 = 1
                                                                   and o.status not in (70, 10, 11, 12)
                                                                   and (m.type = 2) {0}
                                                                 order by o.id desc) tmp,
                                                               (select *
                                                                  from (select ot. id,
                                                                               ot.order_id,
                                                                               ot.time,
                                                                               ot.location,
                                                                               ot.local_info,
                                                                               ot.info,
                                                                               row_number() over(partition by ot.order_id order by ot.time desc) rn
                                                                          from t_tracking_item ot)
                                                                 where rn = 1) a
                                                         where 1 = 1
                                                           and tmp.id = a.order_id {1})
                                                 where 1 = 1
                                                 order by id desc", query, trackQuery);
                // If the converted statement is empty, the search is skipped and the current table
                // is left untouched.
                string QuerySql = TELREBEX.Base.Include.SqlUtils.ConvertSql(sql, PageArgument.RowsStart, PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // The old rows are cleared on the UI thread before the query runs,
                    // so a failed fresh query leaves the grid empty rather than showing
                    // the previous results.
                    if (type == "1")
                    {
                        DataTable?.Clear();
                    }
                    // The database call runs on a worker thread. RunWorkerCompleted is raised back
                    // on the thread that started the worker, here the UI thread, and that is where
                    // DataTable is replaced or appended.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var dt = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            // On failure e.Result stays null, so the completion handler leaves the
                            // table as it is and only clears IsLoading.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable dt = (DataTable)e.Result;
                        if (dt != null)
                        {
                            // A null DataTable forces replacement even for type "2", because there
                            // is nothing to append to.
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = dt;
                            }
                            else if (type == "2")
                            {
                                // Rows are copied through ItemArray because a DataRow that already
                                // belongs to dt cannot be added to another table. Values are
                                // matched by column position, so both tables need the same column
                                // order.
                                foreach (DataRow row in dt.Rows)
                                {
                                    DataTable.Rows.Add(row.ItemArray);
                                }
                            }

                            // Totals are recomputed over every row in the table, including
                            // appended ones; the Compute filter "true" selects all rows.
                            TotalCount = DataTable.Rows.Count;
                            TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());
                        }
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }
        #endregion

        #region Track
        /// <summary>
        /// 跟踪明细
        /// </summary>
        public void Track()
        {
            int? id = null;
            if (Row != null)
            {
                // Opens the modal tracking detail for the selected row's ID. Without a current row
                // it shows a localized message instead.
                id = Converter.Convert<int?>(Row["ID"]);
                OrderTrackingWindow win = new OrderTrackingWindow();
                (win.DataContext as OrderTrackingViewModel).Id = id;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        #endregion

        #region BulkAdd
        /// <summary>
        /// 批量添加跟踪信息
        /// </summary>
        public void BulkAdd()
        {
            var parameters = new List<object>();
            var waybillNum = "";
            if (DataTable != null)
            {
                // Waybill numbers of the checked rows are joined with a CRLF after each one, so
                // rows A and B give "A\r\nB\r\n", and this text prefills the dialog. IsSelected
                // goes through bool.Parse, so it must hold True or False text. With no table or no
                // checked rows, the dialog opens empty.
                List<string> trackingNumbers = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                if (trackingNumbers.Count > 0)
                {
                    foreach (var item in trackingNumbers)
                    {
                        waybillNum = waybillNum + item + "\r\n";
                    }
                }
            }
            OrderTrackBulkAddWindow win = new OrderTrackBulkAddWindow();
            (win.DataContext as OrderTrackBulkAddViewModel).WaybillNum = waybillNum;
            // A successful dialog runs a fresh type "1" query, which replaces the rows and
            // recomputes the totals.
            if (win.ShowDialog() == true)
            {
                Query("1");
            }
        }
        #endregion

        #region RemoveSelectedItem
        /// <summary>
        /// removeselectedItem
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                // ToList collects the checked rows first, because removing rows while enumerating
                // the table would invalidate the enumeration.
                var listDR = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow item in listDR)
                {
                    // Totals are adjusted per removed row rather than recomputed: a TotalFee of
                    // 100 with checked rows of 30 and 20 ends at 50. A null total stays null,
                    // since lifted decimal arithmetic with null gives null.
                    TotalFee = TotalFee - Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString());
                    TotalWeight = TotalWeight - Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                    DataTable.Rows.Remove(item);
                }
                // TotalCount drops by the number of removed rows, which keeps it equal to
                // DataTable.Rows.Count.
                TotalCount -= listDR.Count;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region  KeepSelectedItem
        /// <summary>
        /// KeepSelectedItem
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                var listDR = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable tmpDT = new DataTable();
                // Clone copies the schema but no rows, so tmpDT starts empty with the same
                // columns, and the ItemArray copies line up by position.
                tmpDT = DataTable.Clone();
                // Totals restart at zero and are summed over the kept rows only; keeping rows of
                // 30 and 20 gives a TotalFee of 50.
                TotalFee = 0;
                TotalWeight = 0;
                foreach (DataRow item in listDR)
                {
                    tmpDT.Rows.Add(item.ItemArray);
                    TotalFee = TotalFee + Converter.Convert<decimal?>(item["TOTAL_AMOUNT"].ToString());
                    TotalWeight = TotalWeight + Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                }
                // Assigning a new table, instead of removing rows, raises DataTable's change
                // notification, so the grid rebinds to the kept rows.
                DataTable = tmpDT;
                TotalCount = listDR.Count;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region DesSelectionChanged
        /// <summary>
        /// 所在地选择改变事件，修改快速模式列表内容 20170118
        /// </summary>
        private void DesSelectionChanged()
        {
            var conditiondes = "";
            if (!string.IsNullOrEmpty(DesCode))
            {
                // Single quotes in the code are doubled so the value stays inside the SQL literal.
                // With no DesCode, every active country link counts, so the list holds all active
                // type-2 channels linked to any active country.
                conditiondes = string.Format(" AND C.CODE = '{0}' ", DesCode.Replace("'", "''"));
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
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1   {0} ) ", conditiondes);

                // This query runs on the calling thread. On an exception, DataExpressModel keeps
                // its previous items.
                DataTable productChannel = DataRequest.Query(sql);
                if (productChannel != null && productChannel.Rows.Count > 0)
                {
                    // The product list is replaced rather than edited, so earlier product
                    // selections are dropped together with the old items.
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                    foreach (DataRow row in productChannel.Rows)
                    {
                        ExpressModel Model = new ExpressModel()
                        {
                            Id = Converter.Convert<int?>(row["ID"] == null ? null : row["ID"]),
                            Code = Converter.Convert<string>(row["CODE"] == null ? "" : row["CODE"]),
                            Name = Converter.Convert<string>(row["NAME"] == null ? "" : row["NAME"]),
                            DeliveryType = Converter.Convert<int?>(row["DELIVERY_TYPE"] == null ? 1 : row["DELIVERY_TYPE"]),
                        };
                        DataExpressModel.Add(Model);
                    }
                }
                else
                {
                    {
                        // When no channel matches, the list is left empty, and Query then skips
                        // the product filter because nothing is selected.
                        DataExpressModel = new ObservableCollection<ExpressModel>();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region productListToObservableCollection
        /// <summary>
        /// 从一个object集合加载时判断集合是否为空及将集合返回的值传递给公共集合，如果集合为空则为公共集合初始化一个新实例
        /// </summary>
        private void productListToObservableCollection(List<ExpressModel> list)
        {
            if (list == null)
            {
                DataExpressModel = new ObservableCollection<ExpressModel>();

            }
            // Items whose Type is 1 are left out; all others are added in their original order.
            DataExpressModel = new ObservableCollection<ExpressModel>();
            foreach (ExpressModel item in list)
            {
                if (item.Type != 1)
                {
                    DataExpressModel.Add(item);
                }
            }
        }
        #endregion
    }
}
