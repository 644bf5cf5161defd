/*
 * Backs a grid of orders with their fees and paid and unpaid amounts. Query builds a parameterised
 * Oracle statement from the filter properties, loads it on a BackgroundWorker into DataList and
 * recomputes the TotalCount, TotalFee and TotalWeight summaries. Bulk actions (bill check, weight
 * reset, fee recalculation, release, bill download) read the IsSelected column, while single-row
 * actions read Row; both call server endpoints, and most then reload with Query("1").
 * RemoveSelectedItem, KeepSelectedItem, SaveSelected and Return change DataList locally, and
 * SaveData holds a copy to restore from. The constructor sets button visibility from user
 * permissions and wires the commands.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Model;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Finance;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DataTable = System.Data.DataTable;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Every property setter raises a change notification through NotificationObject so bound
    /// controls refresh. The visibility properties hold the strings "Visible", "Collapsed" or
    /// VisibilityModel constants, and the view binds to those strings directly.
    /// </summary>
    public class TelrebexOrderFeePageViewModel : NotificationObject
    {
        #region =================================================== 2022-10-06 增加的

        /// <summary>
        /// Upper bound of the first row window: Query("1") sets the window from 0 up to this value.
        /// The next-page step in Query moves the window by a literal 5000, so changing this field
        /// alone changes only the first page.
        /// </summary>
        private int _pageCount = 5000;

        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; RaisePropertyChanged("PageCount"); }
        }

        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); }
        }

        private int? _settleFinish;
        public int? SettleFinish
        {
            get { return _settleFinish; }
            set { _settleFinish = value; RaisePropertyChanged("SettleFinish"); }
        }


        private string _isVisi = "Visible";
        public string IsVisi
        {
            get { return _isVisi; }
            set { _isVisi = value; RaisePropertyChanged("IsVisi"); }
        }
        #endregion

        #region ============================================================================ 2022-10-06

        /// <summary>
        /// Grid row-details mode. ChangeRowVisil switches it between "Collapsed" and
        /// "VisibleWhenSelected", the two DataGridRowDetailsVisibilityMode names it uses.
        /// </summary>
        private string _rowDetailVisl = "Collapsed";

        public string RrowDetailVisl
        {
            get { return _rowDetailVisl; }
            set { _rowDetailVisl = value; RaisePropertyChanged("RrowDetailVisl"); }
        }

        #endregion


        #region ============================================================================ 2023-11-26


        public DelegateCommand ReceivableCommand { get; private set; } //应收
        public DelegateCommand ModifyCommand { get; private set; } //修改分拣毛重

        public DelegateCommand UpdateMemoCommand { get; private set; } //修改账单备注
        public DelegateCommand CheckBillCommand { get; private set; } //账单核查
        public DelegateCommand ResetBillWeightCommand { get; private set; } //重置账单重量
        public DelegateCommand ResetChargedCommand { get; private set; } //重算费用
        public DelegateCommand ReleaseCommand { get; private set; } //放行
        public DelegateCommand ChangePeriodCommand { get; private set; } //切换AOC账期
        /// <summary>
        /// Query receives the command's string argument: "1" starts a fresh load from the first
        /// window, and "2" appends the next 5000-row window to DataList.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand ChangeRowVisilCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }

        public DelegateCommand ChargebackCommand { get; private set; }

        public DelegateCommand ExportBillCommand { get; private set; }

        /// <summary>
        /// Receives the grid itself, so Export can read the grid's ColumnManager id and look up the
        /// column layout saved for that id.
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand BatchAddOrderFeeCommand { get; private set; }

        public DelegateCommand OrderFeeInfoCommand { get; private set; }

        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }

        /// <summary>
        /// 手动修改订单状态
        /// </summary>
        public DelegateCommand<string> ManualModStatusCommand { get; private set; }

        /// <summary>
        /// Chooses which number column or columns Query matches the Number text against: 0 waybill,
        /// 1 tracking, 3 reference, 4 one further single number column, 5 lading, 6 container, and
        /// 2 all six together. Any other value adds no number condition even when Number has text.
        /// </summary>
        private int _numberType;
        public int NumberType
        {
            get { return _numberType; }
            set { _numberType = value; RaisePropertyChanged("NumberType"); }
        }


        /// <summary>
        /// Free text holding one or more order numbers separated by any whitespace. Query splits it
        /// into a list and builds one condition per chosen column through
        /// SqlUtils.getOracleSQLLike.
        /// </summary>
        public string _number;

        public string Number
        {
            get { return _number; }
            set { _number = value; RaisePropertyChanged("Number"); }
        }

        private string _billVisi;

        public string BillVisi
        {
            get { return _billVisi; }
            set { _billVisi = value; RaisePropertyChanged("BillVisi"); }
        }


        /// <summary>
        /// Each IsHidden… property holds a visibility string for one toolbar button. The
        /// constructor first sets most of them to Collapsed and then opens them per permission.
        /// </summary>
        private string _isHiddenCheckBillCommand;

        public string IsHiddenCheckBillCommand
        {
            get { return _isHiddenCheckBillCommand; }
            set { _isHiddenCheckBillCommand = value; RaisePropertyChanged("IsHiddenCheckBillCommand"); }
        }

        private string _isHiddenResetBillWeightCommand;

        public string IsHiddenResetBillWeightCommand
        {
            get { return _isHiddenResetBillWeightCommand; }
            set { _isHiddenResetBillWeightCommand = value; RaisePropertyChanged("IsHiddenResetBillWeightCommand"); }
        }

        private string _isHiddenResetChargedCommand;

        public string IsHiddenResetChargedCommand
        {
            get { return _isHiddenResetChargedCommand; }
            set { _isHiddenResetChargedCommand = value; RaisePropertyChanged("IsHiddenResetChargedCommand"); }
        }

        private string _isHiddenReleaseCommand;

        public string IsHiddenReleaseCommand
        {
            get { return _isHiddenReleaseCommand; }
            set { _isHiddenReleaseCommand = value; RaisePropertyChanged("IsHiddenReleaseCommand"); }
        }

        private string _isHiddenChargebackCommand;

        public string IsHiddenChargebackCommand
        {
            get { return _isHiddenChargebackCommand; }
            set { _isHiddenChargebackCommand = value; RaisePropertyChanged("IsHiddenChargebackCommand"); }
        }

        private string _sHiddenManagermentCommand;

        public string IsHiddenManagermentCommand
        {
            get { return _sHiddenManagermentCommand; }
            set { _sHiddenManagermentCommand = value; RaisePropertyChanged("IsHiddenManagermentCommand"); }
        }
        private string _isHiddenProductChannelTypeCommand;

        public string IsHiddenProductChannelTypeCommand
        {
            get { return _isHiddenProductChannelTypeCommand; }
            set { _isHiddenProductChannelTypeCommand = value; RaisePropertyChanged("IsHiddenProductChannelTypeCommand"); }
        }


        private int? _productChannelType;
        public int? ProductChannelType
        {
            get { return _productChannelType; }
            set { _productChannelType = value; RaisePropertyChanged("ProductChannelType"); }
        }



        /// <summary>
        /// Set to true inside the workers of Query and DownloadBill and back to false in their
        /// completion handlers. RunWorkerCompleted runs even when DoWork caught an exception, so
        /// the loading flag is still cleared after a failed load.
        /// </summary>
        private bool _isLoading = false;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }


        /// <summary>
        /// Snapshot table filled by SaveSelected and read back by Return.
        /// </summary>
        private DataTable _saveData;

        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // A non-empty table shows the restore area through Visible. A null or empty table
                // leaves Visible unchanged; only Return, through the Visible setter, collapses it
                // again.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        private string _visible = "Collapsed";

        public string Visible
        {
            get { return _visible; }
            set { _visible = value; RaisePropertyChanged("Visible"); }
        }

        /// <summary>
        /// Main grid table. Besides the SQL columns it carries IsSelected and CHECK_RESULT, which
        /// are added by Query. Every bulk action filters rows with bool.Parse on IsSelected, so
        /// that column must exist and hold "True" or "False" text.
        /// </summary>
        private DataTable _dataList;

        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        /// <summary>
        /// Current grid row. Receivable, ModifActualWeight, UpdateMemo, OrderFeeInfo and
        /// ChangeRowVisil act on this row only and ignore the IsSelected checkboxes.
        /// </summary>
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        /// <summary>
        /// Fee lines of a single order, loaded by QueryFeeList for the row-details panel. They are
        /// replaced on each load and are not cleared when the panel is collapsed.
        /// </summary>
        private DataTable _orderFeeData;

        public DataTable OrderFeeData
        {
            get { return _orderFeeData; }
            set { _orderFeeData = value; RaisePropertyChanged("OrderFeeData"); }
        }

        private DataRowView _orderFeeRow;

        public DataRowView OrderFeeRow
        {
            get { return _orderFeeRow; }
            set { _orderFeeRow = value; RaisePropertyChanged("OrderFeeRow"); }
        }

        /// <summary>
        /// Filled by Client from the picker dialog. Query filters on ClientName, not on this id.
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }

        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged("ClientName"); }
        }

        private DateTime? _beginDate;

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set { _beginDate = value; RaisePropertyChanged("BeginDate"); }
        }

        private DateTime? _endDate;

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; RaisePropertyChanged("EndDate"); }
        }

        private int? _modelId;

        public int? ModelId
        {
            get { return _modelId; }
            set { _modelId = value; RaisePropertyChanged("ModelId"); }
        }


        private string _waybillNum;

        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); }
        }

        private string _transferNum;

        public string TransferNum
        {
            get { return _transferNum; }
            set { _transferNum = value; RaisePropertyChanged("TransferNum"); }
        }

        /// <summary>
        /// Destination text. SelectDes filters the drop-down list with it, and Query adds it as a
        /// prefix match on the destination name from the country subquery.
        /// </summary>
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

        /// <summary>
        /// Handler-name filter. Query ignores it when it is empty, when it equals the localized
        /// "none" text, or when the user holds Q_Client, because that case uses the login name
        /// instead.
        /// </summary>
        private string _managerNameId;

        public string ManagerNameId
        {
            get { return _managerNameId; }
            set
            {
                _managerNameId = value;
                RaisePropertyChanged("ManagerNameId");
            }
        }


        /// <summary>
        /// Null means no filter. Otherwise Query compares this value with the is_publish column,
        /// the same flag ChargebackPost requires to be 1, not with the is_payment column.
        /// </summary>
        private int? _isPayment = null;

        /// <summary>
        /// 费用放行状态
        /// </summary>
        public int? IsPayment
        {
            get { return _isPayment; }
            set
            {
                _isPayment = value;
                RaisePropertyChanged("IsPayment");
            }
        }

        private string _settler;

        /// <summary>
        /// 收款员
        /// </summary>
        public string Settler
        {
            get { return _settler; }
            set
            {
                _settler = value;
                RaisePropertyChanged("Settler");
            }
        }

        private string _settlementMode;

        /// <summary>
        /// 结算方式
        /// </summary>
        public string SettlementMode
        {
            get { return _settlementMode; }
            set
            {
                _settlementMode = value;
                RaisePropertyChanged("SettlementMode");
            }
        }

        /// <summary>
        /// Status choices built by OrderStatus. The entries whose IsSelected is true become the
        /// status condition in Query, and a selected entry whose Value is null is handled as no
        /// specific status.
        /// </summary>
        private IList<IntEntry> _dataStatus;

        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }
            set
            {
                _dataStatus = value;
                RaisePropertyChanged("DataStatus");
            }
        }

        private bool? _isReadOnlyTextBox = false;

        public bool? IsReadOnlyTextBox
        {
            get { return _isReadOnlyTextBox; }
            set { _isReadOnlyTextBox = value; RaisePropertyChanged("IsReadOnlyTextBox"); }
        }

        private string _isHiddenAddCommand;

        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set { _isHiddenAddCommand = value; RaisePropertyChanged("IsHiddenAddCommand"); }
        }

        private string _isHiddenUpdateCommand;

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set { _isHiddenUpdateCommand = value; RaisePropertyChanged("IsHiddenUpdateCommand"); }
        }

        private string _isHiddenExportCommand;

        public string IsHiddenExportCommand
        {
            get { return _isHiddenExportCommand; }
            set { _isHiddenExportCommand = value; RaisePropertyChanged("IsHiddenExportCommand"); }
        }

        private IList<DestinationModel> _dataDes;

        /// <summary>
        /// List bound to the destination drop-down. SelectDes replaces it with filtered copies, or
        /// with SaveDataDes itself when the text is empty.
        /// </summary>
        public IList<DestinationModel> DataDes
        {
            get { return _dataDes; }
            set
            {
                _dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }

        private bool _isDropDownOpen = false;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); }
        }


        private IList<DestinationModel> _saveDataDes;

        /// <summary>
        /// Full destination list from its own ProvideValue call. Every filter starts from this
        /// list, so earlier filters never narrow later ones.
        /// </summary>
        public IList<DestinationModel> SaveDataDes
        {
            get { return _saveDataDes; }
            set
            {
                _saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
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

        private int _totalCount;

        /// <summary>
        /// Number of rows now in DataList, not a server-side total. Local edits and appended pages
        /// update it, and like the other summary setters it raises a notification only when the
        /// value changes.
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

        private decimal? _totalWeight;
        /// <summary>
        /// Sum of ACTUAL_WEIGHT over DataList. Remove and Keep adjust it row by row, while Query
        /// and Return recompute it with DataTable.Compute.
        /// </summary>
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
        /// <summary>
        /// Sum of ORDER_AMOUNT over DataList, maintained the same way as TotalWeight. Because it is
        /// a nullable decimal, one null term in the lifted arithmetic makes the total null.
        /// </summary>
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
        #endregion

        #region ============================================================================ 构造方法
        public TelrebexOrderFeePageViewModel()
        {


            // Bill area and the manager and channel filters start visible; the permission checks
            // below may collapse the last two.
            BillVisi = VisibilityModel.VISIBLE;

            IsHiddenManagermentCommand = VisibilityModel.VISIBLE;
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;



            ///默认隐藏按钮
            IsHiddenCheckBillCommand = VisibilityModel.COLLAPSED;
            // These buttons start collapsed, and the checks below only ever open them, so a user
            // without a matching permission keeps them hidden.
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;
            IsHiddenResetBillWeightCommand = VisibilityModel.COLLAPSED;
            IsHiddenResetChargedCommand = VisibilityModel.COLLAPSED;
            IsHiddenReleaseCommand = VisibilityModel.COLLAPSED;
            IsHiddenChargebackCommand = VisibilityModel.COLLAPSED;

            //有部分权限默认显示，其他权限隐藏
            ///添加费用权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee")))
            {
                // The add and update permissions each open both buttons, so holding either one of
                // them shows both the add and the update button.
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }

            ///修改费用权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }

            ///导入费用权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ImportFee")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }

            ///账单核查权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddChargeback")))
            {
                // One permission opens two buttons: the chargeback submission and the bill check.
                IsHiddenChargebackCommand = VisibilityModel.VISIBLE;
                IsHiddenCheckBillCommand = VisibilityModel.VISIBLE;
            }

            ///重置订单重量权限 
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ResetWeight")))
            {
                IsHiddenResetBillWeightCommand = VisibilityModel.VISIBLE;
            }

            ///重算费用权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ResetFee")))
            {
                IsHiddenResetChargedCommand = VisibilityModel.VISIBLE;
            }

            ///费用放行权限
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ReleaseFee")))
            {
                IsHiddenReleaseCommand = VisibilityModel.VISIBLE;
            }

            //客户权限需要隐藏
            if (UserPermition.HasPermition("Q_Client"))
            {
                // Users holding Q_Client lose the handler filter because Query forces the handler
                // name to their own login name.
                IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
            }


            // Users with Q_TELREBEX or Q_Overseas_warehouse do not see the product channel type filter.
            if (UserPermition.HasPermition("Q_TELREBEX") || UserPermition.HasPermition("Q_Overseas_warehouse"))
            {
                IsHiddenProductChannelTypeCommand = VisibilityModel.COLLAPSED;
            }


            // Commands are bound to their handlers here. Several declared commands, such as the
            // paging ones, are not assigned in this constructor and remain null.
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            BatchAddOrderFeeCommand = new DelegateCommand(BulkAddCost);
            OrderFeeInfoCommand = new DelegateCommand(OrderFeeInfo);

            ChargebackCommand = new DelegateCommand(ChargebackPost);

            SelectDesCommand = new DelegateCommand(SelectDes);

            // Two separate calls, so that filtering can replace DataDes while SaveDataDes keeps
            // every entry.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();



            UpdateMemoCommand = new DelegateCommand(UpdateMemo);
            CheckBillCommand = new DelegateCommand(CheckBill);
            ResetBillWeightCommand = new DelegateCommand(ResetBillWeight);
            ResetChargedCommand = new DelegateCommand(ResetCharged);
            ReleaseCommand = new DelegateCommand(Release);
            ChangeRowVisilCommand = new DelegateCommand(ChangeRowVisil);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);

            ModifyCommand = new DelegateCommand(ModifActualWeight);
            ReceivableCommand = new DelegateCommand(Receivable);

            ExportBillCommand = new DelegateCommand(DownloadBill);

            // Optional is set before ProvideValue builds the list. Query then reads the IsSelected
            // flag and Value of each entry in the list.
            OrderStatus orderStatus = new OrderStatus();
            orderStatus.Optional = true;
            DataStatus = orderStatus.ProvideValue();
            // CurrentPage starts at 1; row windows for loading are kept in PageArgument instead.
            CurrentPage = 1;

        }
        #endregion

        #region ======================================  账单核查应收款状态 相关  2021-07-06  修改分拣毛重
        /// <summary>
        /// 填写账单核查 应收款状态
        /// </summary>
        public void Receivable()
        {
            if (Row == null)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                return;
            }
            // The dialog's view model receives ORDER_ID, CLIENT_ID, ORDER_AMOUNT and
            // IS_PAYMENT_COMPLETED from the current row before ShowDialog. The grid is not
            // reloaded afterwards, so any change made in the dialog appears only after the next
            // query.
            ReceivableWindow receivableWindow = new ReceivableWindow();
            (receivableWindow.DataContext as ReceivableViewModel).OrderId = Converter.Convert<int>(Row["ORDER_ID"].ToString());
            (receivableWindow.DataContext as ReceivableViewModel).ClientId = Converter.Convert<int>(Row["CLIENT_ID"].ToString());
            (receivableWindow.DataContext as ReceivableViewModel).AmountReceivable = Converter.Convert<decimal?>(Row["ORDER_AMOUNT"].ToString());
            (receivableWindow.DataContext as ReceivableViewModel).BillStatus = Converter.Convert<string>(Row["IS_PAYMENT_COMPLETED"].ToString());
            receivableWindow.ShowDialog();
        }
        /// <summary>
        /// 修改分拣毛重
        /// </summary>
        public void ModifActualWeight()
        {
            try
            {
                // Sends the current row's ORDER_ID and ACTUAL_WEIGHT as {id, actualWeight} to
                // /order/update, so whatever weight is in the grid cell at that moment is what
                // gets posted. A failure response shows the server message next to the failure
                // text.
                if (Row == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                    return;
                }
                //初始化
                var dic = new { id = Row["ORDER_ID"], actualWeight = Row["ACTUAL_WEIGHT"] };
                //序列化 转成json格式
                string json = JsonConvert.SerializeObject(dic);
                //解析和添加数据

                Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/update", json, 300000);
                //success代表成功
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    // Reloading from the first window replaces DataList, so rows removed or kept
                    // locally come back and any snapshot view is replaced.
                    Query("1");
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region ============================================================================ 删除、保存、取消、还原

        /// <summary>
        /// 删除选中记录
        /// </summary>
        public void RemoveSelectedItem()
        {

            try
            {
                // Guards only against an unloaded table; a loaded table with nothing ticked simply
                // removes nothing.
                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // The selection is materialised with ToList before the loop, because removing rows
                // from a DataTable while enumerating it would invalidate the enumeration.
                List<DataRow> rowItems = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow item in rowItems)
                {
                    // Totals are adjusted per removed row instead of being recomputed. Example:
                    // TotalFee 300 and removed rows of 100 and 50 leave 150. A null amount makes
                    // the running total null from then on.
                    TotalFee = TotalFee - Converter.Convert<decimal?>(item["ORDER_AMOUNT"].ToString());
                    TotalWeight = TotalWeight - Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                    DataList.Rows.Remove(item);
                }
                // The count is taken after the removals, so it is the real number of rows left in
                // the table.
                TotalCount = DataList.Rows.Count;

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 保留选中记录
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {

                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                List<DataRow> rowItems = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                // Clone copies only the schema, including IsSelected and CHECK_RESULT, and no
                // rows. Each selected row's ItemArray is then copied into the new table.
                DataTable dx = new DataTable();  //临时表
                dx = DataList.Clone();
                // Totals restart from 0 and are summed over the kept rows only. Example: keeping
                // rows of 40 and 60 gives TotalFee 100 and a count of 2.
                TotalFee = 0;
                TotalWeight = 0;
                foreach (DataRow item in rowItems)
                {
                    dx.Rows.Add(item.ItemArray);
                    TotalFee = TotalFee + Converter.Convert<decimal?>(item["ORDER_AMOUNT"].ToString());
                    TotalWeight = TotalWeight + Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());
                }
                TotalCount = dx.Rows.Count;
                // DataList is replaced by the new table rather than pruned in place. SaveData is
                // not touched.
                DataList = dx;

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 保存选中记录
        /// </summary>
        public void SaveSelected()
        {
            try
            {

                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                List<DataRow> rowItems = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                DataTable dx = new DataTable();  //临时表
                // The copy goes into a new table, so later Remove or Keep calls on DataList do not
                // alter the snapshot.
                dx = DataList.Clone();
                foreach (DataRow item in rowItems)
                {
                    dx.Rows.Add(item.ItemArray);
                }

                // Even an empty selection is assigned; an empty table sets SaveData but does not
                // reveal the restore area.
                SaveData = dx;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 恢复数据列表
        /// </summary>
        public void Return()
        {
            try
            {

                // Expects SaveSelected to have run first. With SaveData null, reading
                // DataList.Rows throws and the catch shows the exception message. After this
                // assignment DataList and SaveData are the same table object.
                DataList = SaveData;
                Visible = "Collapsed";
                TotalCount = DataList.Rows.Count;
                // A Compute filter of "true" matches every row, so the totals are full sums over
                // the restored table.
                TotalFee = Converter.Convert<decimal?>(DataList.Compute("sum(ORDER_AMOUNT)", "true").ToString());
                TotalWeight = Converter.Convert<decimal?>(DataList.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region ============================================================================ 切换 订单收入统计快速切换按钮  
        /// <summary>
        /// 切换 订单收入统计快速切换按钮  
        /// </summary>
        public void ChangeRowVisil()
        {
            // Only the opening switch loads data. The fee list is fetched for the current row at
            // that moment, and it is not refreshed when the selection moves while the details
            // panel stays open.
            if (RrowDetailVisl == "Collapsed")
            {
                RrowDetailVisl = "VisibleWhenSelected";
                if (Row != null)
                {
                    // A row without a convertible ORDER_ID leaves the panel open with the previous
                    // fee data.
                    long? id = Converter.Convert<long?>(Row["ORDER_ID"]);
                    if (id == null)
                    {
                        return;
                    }

                    QueryFeeList(id);

                }

            }
            else
            {
                // Closing only hides the panel; OrderFeeData keeps its last contents.
                RrowDetailVisl = "Collapsed";
            }
        }

        #endregion

        #region ============================================================================ 核查账单
        /// <summary>
        /// 核查账单
        /// </summary>
        private void CheckBill()
        {
            try
            {

                // This is a deferred LINQ query, not a list. It is evaluated once by Count() here
                // and again by the foreach inside the worker, reading the IsSelected values each
                // time.
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));//取选中的行
                if (dataList != null && dataList.Count() > 0)
                {

                    //多线程核查账单
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Orders are priced one at a time by POST /calculationOrder/price/{id}
                            // with an empty body. The results are written straight into the same
                            // DataRow objects that the grid shows.
                            foreach (DataRow item in dataList)
                            {
                                long? orderId = Converter.Convert<long?>(item["ORDER_ID"]);
                                int? intOrderId = Converter.Convert<int?>(item["ORDER_ID"]);
                                string waybillNum = item["WAYBILL_NUM"].ToString();
                                decimal? fee = Converter.Convert<decimal?>(item["ORDER_AMOUNT"]); //订单里读取的费用
                                decimal? weight = Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"]); //订单重量


                                Result<Dictionary<string, object>> result = DataAccess.DataRequest.Post<Dictionary<string, object>>("/calculationOrder/price/" + orderId, "", 300000);

                                if (result.Status == "success")
                                {

                                    decimal? baseFee = Converter.Convert<decimal?>(result.Data["baseFee"]); //基础运费
                                    decimal? clearanceFee = Converter.Convert<decimal?>(result.Data["clearanceFee"]); //清关费
                                    decimal? taxRefundFee = Converter.Convert<decimal?>(result.Data["taxRefundFee"]); //退税费
                                    decimal? insuranceFee = Converter.Convert<decimal?>(result.Data["insuranceFee"]); //保险费
                                    decimal? billWeight = Converter.Convert<decimal?>(result.Data["weight"]) ?? 0; //重量

                                    // Recomputed total = base + clearance + tax refund +
                                    // insurance, with each missing part counted as 0. Example: 80
                                    // + 10 + 5 + 2 gives 97.
                                    decimal? cost = (baseFee ?? 0) + (clearanceFee ?? 0) + (taxRefundFee ?? 0);
                                    decimal? costAll = cost + (insuranceFee ?? 0);

                                    // The F format with the current culture's default decimals,
                                    // followed by conversion back, rounds the total before any
                                    // comparison. With two decimals, 97.456 becomes 97.46.
                                    string sumFee = string.Format("{0:F}", costAll ?? 0);
                                    decimal fee2 = Converter.Convert<decimal>(sumFee);

                                    item["MY_AMOUNT"] = fee2.ToString();

                                    // DIFFER_AMOUNT is the recomputed fee minus the stored
                                    // ORDER_AMOUNT, and DIFFER_BILL_WEIGHT is the order weight
                                    // minus the server weight. With a stored fee of 100 and a
                                    // recomputed fee of 97 the difference is -3.
                                    item["DIFFER_AMOUNT"] = Converter.Convert<decimal?>(fee2 - fee).ToString();
                                    item["DIFFER_BILL_WEIGHT"] = Converter.Convert<decimal?>(weight - billWeight).ToString();

                                    // CHECK_RESULT is 3 when the recomputed fee is above the
                                    // stored fee, 2 when below and 1 when equal. It is 0 only when
                                    // the stored fee is null, because every comparison with a null
                                    // nullable decimal is false.
                                    if (fee2 > fee)
                                    {
                                        item["CHECK_RESULT"] = 3;
                                    }
                                    else if (fee2 < fee)
                                    {
                                        item["CHECK_RESULT"] = 2;
                                    }
                                    else if (fee2 == fee)
                                    {
                                        item["CHECK_RESULT"] = 1;
                                    }
                                    else
                                    {
                                        item["CHECK_RESULT"] = 0;
                                    }

                                    //重量两个对比，重量不一样，单独弹出提示框
                                    if (weight != billWeight)
                                    {
                                        item["CHECK_RESULT"] = 4;
                                    }

                                }
                                else
                                {
                                    // On a failed call only MY_AMOUNT receives the message;
                                    // CHECK_RESULT and the difference columns keep their earlier
                                    // values.
                                    item["MY_AMOUNT"] = "Faild to Check Bill：" + result.Message;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception ends the loop, so the rows after the failing one are
                            // left unchecked.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };


                    //标志线程已完成
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // This runs after every worker run, including one that stopped on an
                        // exception caught above.
                        Toast.Show(Language.Get("Lang.RunSuccess"));
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.RunFailed") + ":" + ex.Message);
            }
        }
        #endregion

        #region ======================================  重置账单重量  重算费用 费用放行  修改账单备注
        private void ResetBillWeight()
        {
            try
            {
                // A null DataList gives a null list, which is caught by the same check as an empty
                // selection.
                List<DataRow> rowList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                if (rowList == null || rowList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }


                //多线程重置账单重量
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (sender, e) =>
                {
                    try
                    {
                        // All selected ids go to /order/resetOrderWeight in one JSON array, for
                        // example [101,102]; an id that cannot be converted is serialised as null.
                        List<object> orderIds = new List<object>();
                        foreach (DataRow item in rowList)
                        {
                            orderIds.Add(Converter.Convert<long?>(item["ORDER_ID"]));
                        }

                        if (orderIds.Count == 0)
                        {
                            return;
                        }

                        //初始化
                        string json = JsonConvert.SerializeObject(orderIds);

                        //解析和添加数据
                        Result<int?> result = DataAccess.DataRequest.Post<int?>("/order/resetOrderWeight", json, 300000);
                        //success代表成功
                        if (result.Status != "success")
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                };

                //标志线程已完成
                bw.RunWorkerCompleted += (sender, e) =>
                {
                    // The completion handler does not read the outcome: it shows the success toast
                    // and reloads the first window after every run, including one where the worker
                    // already showed a failure.
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    Query("1");
                };
                bw.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 重算费用
        /// </summary>
        private void ResetCharged()
        {
            try
            {

                List<DataRow> rowList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                if (rowList == null || rowList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (sender, e) =>
                {
                    try
                    {

                        // Orders are recalculated one request each, in selection order, through
                        // /fm/orderFee/UpdatePrice/{id}. A null ORDER_ID or the first failed
                        // response returns out of the worker, so the later rows are not sent while
                        // the earlier ones stay recalculated.
                        foreach (DataRow item in rowList)
                        {
                            long? orderId = Converter.Convert<long?>(item["ORDER_ID"]);
                            if (orderId == null)
                            {
                                return;
                            }

                            //解析和添加数据

                            Result<int?> result = DataAccess.DataRequest.Post<int?>("/fm/orderFee/UpdatePrice/" + orderId, "", 300000);
                            //success代表成功
                            if (result.Status != "success")
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                };

                //标志线程已完成
                bw.RunWorkerCompleted += (sender, e) =>
                {
                    // Shown and followed by a reload after any worker run, whatever the worker
                    // reported.
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    Query("1");
                };
                bw.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 放行
        /// </summary>
        private void Release()
        {
            try
            {

                // The selection is projected to ORDER_ID strings. Unlike the reset actions, the
                // release runs on the calling thread, one POST of {orderId} per order.
                List<string> rowList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ORDER_ID"].ToString()).ToList();//取选中的行
                if (rowList == null || rowList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                int num = 0;
                // Each id string is converted to long before it is serialised, so the JSON carries
                // a number, not the string.
                foreach (var item in rowList)
                {
                    //初始化
                    string json = JsonConvert.SerializeObject(new
                    {
                        orderId = (long?)Converter.Convert<long>(item)
                    });

                    //解析和添加数据
                    Result<int?> result = DataAccess.DataRequest.Post<int?>("/fm/orderFee/releaseOrderFee", json, 300000);
                    //success代表成功
                    if (result.Status == "success")
                    {
                        // num counts successful releases. The first failure shows a message and
                        // returns before the reload, so orders released before it stay released
                        // while the grid stays as it was.
                        num++;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                        return;
                    }
                }
                // The reload happens only when the whole loop finished with at least one success.
                if (num > 0)
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    Query("1");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateMemo()
        {
            try
            {
                if (Row == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // A row whose ORDER_ID cannot be converted gets the same prompt as having no row
                // selected.
                long? orderId = Converter.Convert<long?>(Row["ORDER_ID"]);
                if (orderId == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // The dialog only receives the order id, and the grid is not reloaded afterwards.
                UpdateBillMemoWindow updateBillMemoWindow = new UpdateBillMemoWindow();
                (updateBillMemoWindow.DataContext as UpdateBillMemoViewModel).OrderId = orderId;
                updateBillMemoWindow.ShowDialog();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region ============================================================================ 目的地查询
        private void SelectDes()
        {
            try
            {
                // Empty or whitespace text restores the full list without filtering.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    // DataDes is reassigned once for every character, so only the last character
                    // decides the filter. A code from 19968 to 40891 matches Cname containing the
                    // raw text; any other character matches Code against the upper-cased trimmed
                    // text or Ename against the trimmed text. Example: "ab" is filtered by code
                    // and English name, and entries without a Code are dropped.
                    char[] ss = Des.ToCharArray();
                    for (int i = 0; i < ss.Length; i++)
                    {
                        if (ss[i] >= 19968 && ss[i] <= 40891)
                        {
                            DataDes = SaveDataDes.Where(P => P.Cname.Contains(Des)).ToList();
                        }
                        else
                        {
                            DataDes = SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList();
                        }
                    }
                }
                // The drop-down is opened even when the filter left no entries.
                IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region ============================================================================ 费用批量添加
        /// <summary>
        /// 费用批量添加
        /// </summary>
        public void BulkAddCost()
        {
            OrderFeeBatchAddWindow orderFeeBatchAddWindow = new OrderFeeBatchAddWindow();
            var dialogResult = orderFeeBatchAddWindow.ShowDialog();

            // The list is reloaded only when the dialog returns true; a cancelled dialog leaves
            // DataList as it is.
            if (dialogResult == true) Query("1");
        }
        #endregion

        #region ============================================================================ 订单费用统计明细

        /// <summary>
        /// 订单费用统计明细
        /// </summary>
        public void OrderFeeInfo()
        {
            // With no current row nothing opens and no message is shown.
            if (Row == null) return;
            OrderFeeInfoWindow orderFeeInfoWindow = new OrderFeeInfoWindow();
            (orderFeeInfoWindow.DataContext as OrderFeeInfoViewModel).OrderId = Converter.Convert<int?>(Row["ORDER_ID"]);
            var dialogResult = orderFeeInfoWindow.ShowDialog();
            if (dialogResult == true) Query("1");

        }
        #endregion

        #region =============================================================  查询 20230921 优化查询
        /// <summary>
        /// 查询
        /// </summary>
        public void Query(string type)
        {
            // Parameters are bound by position, so they must be added in the same order as their ?
            // placeholders appear in wherestr. Every block below appends its value and its
            // placeholder together, and a new filter has to follow the same pattern.
            List<object> parameters = new List<object>();
            string wherestr = "";
            try
            {

                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add(ClientName);
                    // Exact match on the client's plain name (c.name), not on the feature-prefixed
                    // CLIENT_NAME shown in the grid.
                    wherestr += " and  ot.Sclient_name = ? ";
                }
                if (BeginDate != null)
                {
                    // STORAGE_DATE is truncated to the day and must be on or after the begin date.
                    parameters.Add(BeginDate);
                    //查询时间开始
                    wherestr += "  and trunc(ot.STORAGE_DATE)>=to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }
                if (EndDate != null)
                {
                    // The end date moves one day forward and is compared with a strict less-than,
                    // so the whole end day is included: an end of day D becomes < D+1.
                    DateTime endTime = DateTime.Parse(EndDate.ToString()).AddDays(1);
                    parameters.Add(endTime);
                    wherestr += " and trunc(ot.STORAGE_DATE)< to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }
                List<string> numberList = new List<string>();
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    // Splits on runs of whitespace, including tabs and line breaks, and drops
                    // empty pieces. Example: "A1  B2" followed by a new line and "C3" gives A1, B2
                    // and C3.
                    foreach (string item in Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string ss = item.ToString().Trim();
                            numberList.Add(ss);
                        }
                    }
                }
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // Each getOracleSQLLike call receives parameters. C# evaluates the Format
                        // arguments left to right, which keeps their parameters in the same order
                        // as the {0}..{5} groups in the text.
                        wherestr += string.Format("and ({0} or  {1}  or  {2} or {3} or {4} or {5}) ",
                            SqlUtils.getOracleSQLLike(numberList, "ot.waybill_num", parameters),
                            SqlUtils.getOracleSQLLike(numberList, "ot.tracking_Num", parameters),
                            SqlUtils.getOracleSQLLike(numberList, "ot.refer_num", parameters),
                            SqlUtils.getOracleSQLLike(numberList, "ot.telrebex_num", parameters),
                            SqlUtils.getOracleSQLLike(numberList, "OT.LADING_NUM", parameters),
                            SqlUtils.getOracleSQLLike(numberList, "OT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0})",
                            SqlUtils.getOracleSQLLike(numberList, "ot.waybill_num", parameters));
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0}) ",
                            SqlUtils.getOracleSQLLike(numberList, "ot.tracking_Num", parameters));
                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0})",
                            SqlUtils.getOracleSQLLike(numberList, "ot.refer_num", parameters));
                    }
                }

                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0})",
                            SqlUtils.getOracleSQLLike(numberList, "ot.telrebex_num", parameters));
                    }
                }

                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0})",
                            SqlUtils.getOracleSQLLike(numberList, "OT.LADING_NUM", parameters));
                    }
                }

                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        wherestr += string.Format("and ({0})",
                            SqlUtils.getOracleSQLLike(numberList, "OT.CONTAINER_NUM", parameters));
                    }
                }

                if (ModelId != null)
                {
                    // Product filter on the channel id joined through express_model_code.
                    parameters.Add(ModelId);
                    //产品
                    wherestr += " and   ot.express_id = ?  ";
                }




                if (!string.IsNullOrEmpty(Des))
                {
                    // Prefix match: the text followed by % is compared with the destination name
                    // from the grouped country subquery.
                    parameters.Add(Des);
                    //目的地
                    wherestr += "  and  ot.des like  ?  || '%' ";
                }

                // Q_Client users see only orders whose manager_name equals their login name, read
                // from Application.Current.Properties["Name"]. ManagerNameId is not consulted in
                // that case.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    wherestr += " and ( ot.manager_name = ? )";
                }
                else if (!string.IsNullOrWhiteSpace(ManagerNameId) && !ManagerNameId.Equals(Language.Get("Lang.None")))
                {
                    parameters.Add(ManagerNameId);
                    wherestr += " and ( ot.manager_name = ? )";
                }

                // Appended on every query without a parameter, so only product channel type 1 is
                // ever listed.
                wherestr += " and ( ot.product_channel_type = 1 )";


                if (IsPayment != null)
                {

                    // Matched against is_publish, the release flag that ChargebackPost also
                    // checks.
                    parameters.Add(IsPayment);
                    wherestr += " and   ot.is_publish = ?  ";
                }

                if (!string.IsNullOrEmpty(Settler))
                {
                    parameters.Add(Settler);
                    // Prefix match on the client's settler name.
                    wherestr += $" and ot.settler_name like ? || '%'";
                }
                if (!string.IsNullOrEmpty(SettlementMode))
                {
                    parameters.Add(SettlementMode);
                    wherestr += $" and ot.settlement_mode=?";
                }
                if (SettleFinish != null)
                {

                    parameters.Add(SettleFinish);
                    // Compared with the computed IS_PAYMENT_COMPLETED flag, '1' or '0', from the
                    // inner select.
                    wherestr += $" and ot.IS_PAYMENT_COMPLETED=?";
                }

                if (DataStatus != null)
                {
                    // With specific statuses selected, each one adds a placeholder to an IN list.
                    // When none are selected, or any selected entry has a null Value, orders in
                    // statuses 10, 11 and 70 are excluded instead. A null DataStatus adds no
                    // status condition.
                    List<int?> statuses = DataStatus.Where(i => i.IsSelected == true).Select(i => i.Value).ToList();
                    if (statuses.Count > 0)
                    {
                        if (!statuses.Contains(null))
                        {
                            string temp = "";
                            foreach (int? item in statuses)
                            {
                                parameters.Add(item);
                                temp += ",?";
                            }
                            // Substring(1) drops the leading comma: two statuses build ",?,?" and
                            // produce in (?,?).
                            if (!temp.Contains(Language.Get("Lang.None")))
                                wherestr += string.Format("and ot.order_status in ({0}) ", temp.Substring(1)); //这里要去掉第一个,
                        }
                        else
                        {
                            wherestr += string.Format("and ot.order_status not in (10,11,70) ");
                        }
                    }
                    else
                    {
                        wherestr += string.Format("and ot.order_status not in (10,11,70) ");
                    }

                }



                //2023-09-27  修改分页
                if (type == "1")//首次查询，从得到的总条数里截取5000条数据
                {
                    // A fresh load uses a window from 0 up to PageCount. The bounds stay in
                    // PageArgument between calls, so a later "2" continues from them.
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }

                if (type == "2")//下一页
                {
                    // Next window: the old upper bound becomes the lower bound and the upper bound
                    // grows by 5000, for example 0–5000 and then 5000–10000. Any type other than
                    // "1" or "2" reuses the last bounds unchanged.
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = (PageArgument.RowsStart + 5000);
                }
                // The inner select joins orders with tracking, client, payment account, cached
                // balance, channel, destination name and the sum of paid fees.
                // is_Payment_completed is '1' only when the total is positive and equals the paid
                // sum: total 100 with 100 paid gives '1', with 60 paid gives '0' and
                // ORDER_AMOUNT_NO_PAID 40, and with no paid rows the sum is null so the flag is
                // '0'. MY_AMOUNT and the two difference columns come back empty for CheckBill to
                // fill.
                string frontWhereStr = $@" select ot.*,
                        '' as MY_AMOUNT,
                        '' as DIFFER_AMOUNT,
                        '' as DIFFER_bill_weight
                   from (select o.id order_id,
                                off.is_payment,
                                o.client_id,
                                o.STORAGE_DATE,
                                o.create_date,
                                e.name express_name,
                                e.id as express_id,
                                e.code as express_model_code,
                                o.waybill_num,
                                o.refer_num,
                                o.tracking_num,
                                O.telrebex_num,
                                OTT.LADING_NUM,
                                OTT.CONTAINER_NUM,
                                o.actual_Weight,
                                o.scale_Weight,
                                o.volumetric_Weight,
                                o.is_publish,
                                o.IS_TAX,
                                o.IS_INSURED,
                                o.status as order_status,
                                e.type as product_channel_type,
                                nvl(o.total_amount, 0) as order_amount,
                                ccc.name as des,
                                NVL(OFF.TOTAL_IS_PAYMENT_FEE, 0.00) AS ORDER_AMOUNT_PAID,
                                (NVL(O.TOTAL_AMOUNT, 0.00) -
                                nvl(OFF.TOTAL_IS_PAYMENT_FEE, 0.00)) AS ORDER_AMOUNT_NO_PAID,
                                case
                                  when NVL(O.TOTAL_AMOUNT, 0.00) > 0 and
                                       NVL(O.TOTAL_AMOUNT, 0.00) -
                                       OFF.TOTAL_IS_PAYMENT_FEE = 0 then
                                   '1'
                                  else
                                   '0'
                                end as is_Payment_completed,
                                concat(c.feature, c.name) client_name,
                                c.name Sclient_name,
                                p.pay_account,
                                c.settlement_mode,
                                c.paydays,
                                c.credit_limit,
                                c.manager_name,
                                c.memo clientmemo,
                                c.settler_name,
                                nvl(ca.amount, 0) Customer_Balance
                           from t_order o
                           LEFT JOIN T_ORDER_TRACKING OTT
                             ON OTT.ORDER_ID = O.ID
                           left join t_client c
                             on o.client_id = c.id
                          inner join t_client_payment p
                             on p.client_id = c.id
                            and p.bill_type is null
                           left join t_cache_amount ca
                             on p.pay_account = ca.pay_account
                           left join t_product_channel e
                             on o.express_model_code = e.code
                           LEFT JOIN (SELECT C.CODE,
                                            MIN(C.CNAME) AS NAME,
                                            COUNT(*)
                                       FROM T_COUNTRY C
                                      GROUP BY C.CODE
                                     HAVING COUNT(*) >= 1) CCC
                             ON CCC.CODE = O.DES
                            left join (select sum(nvl(amount, 0.00)) as total_is_payment_fee,
                                            order_id,is_payment
                                       from t_order_fee
                                      where is_payment = 1
                                      group by order_id,is_payment) off
                             on off.order_id = o.id) ot
                  where 1 = 1 {wherestr}
                  order by ot.order_id desc";

                //加上分页
                string QuerySql = SqlUtils.ConvertSql(frontWhereStr, PageArgument.RowsStart, PageArgument.RowsEnd);

                // SqlUtils.ConvertSql receives the statement with the window bounds. An empty
                // result skips the load, and DataList is left untouched.
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")//首次查询直接清空
                    {
                        // Clearing first empties the grid while the worker runs; the completion
                        // handler then swaps in the new table.
                        DataList?.Clear();
                    }
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;

                            // IsSelected, defaulting to false, and CHECK_RESULT are passed as
                            // extra columns, so selection and bill checking have columns to write
                            // into.
                            DataTable dataSource = DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.CHECK_RESULT }, true);
                            e.Result = dataSource;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };

                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable source = (DataTable)e.Result;
                        if (source != null)
                        {
                            // A null DataList counts as a first load even for "2", because there
                            // is no table to append to.
                            if (type == "1" || DataList == null)//首次查询
                            {
                                DataList = source;
                            }

                            else if (type == "2")//添加下一页
                            {
                                foreach (DataRow item in source.Rows)
                                {
                                    // Appending by ItemArray relies on the new window having the
                                    // same column layout as DataList, which holds because the same
                                    // statement and extra columns are used.
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }


                            // Totals cover every page loaded so far, not only the window just
                            // fetched.
                            TotalCount = DataList.Rows.Count;
                            TotalFee = Converter.Convert<decimal?>(DataList.Compute("sum(ORDER_AMOUNT)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataList.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());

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

        #region ============================================================================ 客户查询
        /// <summary>
        /// 客户查询
        /// </summary>
        public void Client()
        {
            ClientSelectWindow view = new ClientSelectWindow();
            // The id and name are copied only when the picker returns true, so cancelling keeps
            // the previous client filter.
            if (view.ShowDialog() == true)
            {
                ClientId = view.ClientId;
                ClientName = view.ClientName;
            }
        }
        #endregion

        #region ============================================================================ 导出
        /// <summary>
        /// 导出
        /// </summary>
        public void Export(DataGrid grid)
        {
            // Needs a loaded table with columns; a table with zero rows still exports.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }

            // The grid's ColumnManager id is the key into the saved column settings. Without a
            // saved entry for that id, the default column list below is used.
            string id = (string)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();

            if (columnSetting != null && id != null)
            {
                if (columnSetting.Setting.ContainsKey(id))
                {
                    columns = columnSetting.Setting[id];
                }
            }

            List<ExcelGridTextColumn> txtColumns = new List<ExcelGridTextColumn>();
            foreach (var item in columns)
            {
                // Coded columns get a converter that maps stored codes to display text through
                // ResourceUtils. Matching is by localized header text, so a saved header that
                // differs from the current language falls through to a plain column with its saved
                // path.
                if (item.Header.Equals(Language.Get("Lang.FeeIsSettled")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeIsSettled"), "IS_PAYMENT_COMPLETED", value => ResourceUtils.Enum("FeeIsSettled", value)));

                }
                else if (item.Header.Equals(Language.Get("Lang.OrderStatus")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderStatus"), "ORDER_STATUS", value => ResourceUtils.Status("Order", value)));

                }
                else if (item.Header.Equals(Language.Get("Lang.TaxRefundFee")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TaxRefundFee"), "IS_TAX", value => ResourceUtils.Enum("Public", value)));

                }
                else if (item.Header.Equals(Language.Get("Lang.BuyInsurance")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BuyInsurance"), "IS_INSURED", value => ResourceUtils.Enum("Public", value)));

                }
                else if (item.Header.Equals(Language.Get("Lang.SettlementMode")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", value => ResourceUtils.Enum("BillingMode", value)));
                }
                else if (item.Header.Equals(Language.Get("Lang.FeeReleaseStatus")))
                {
                    txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeReleaseStatus"), "IS_PAYMENT", value => ResourceUtils.Status("OrderFeeStatus", value)));

                }
                else
                {
                    txtColumns.Add(new ExcelGridTextColumn(item.Header, item.Path));

                }
            }

            // Default layout, used only when no saved columns were found for this grid.
            if (txtColumns.Count.Equals(0))
            {

                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BusinessDate"), "STORAGE_DATE"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderFee"), "ORDER_AMOUNT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderPaiedTotalFee"), "ORDER_AMOUNT_PAID"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderNoPayTotalFee"), "ORDER_AMOUNT_NO_PAID"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeIsSettled"), "IS_PAYMENT_COMPLETED", value => ResourceUtils.Enum("FeeIsSettled", value)));

                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderStatus"), "ORDER_STATUS", value => ResourceUtils.Status("Order", value)));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TaxRefundFee"), "IS_TAX", value => ResourceUtils.Enum("Public", value)));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BuyInsurance"), "IS_INSURED", value => ResourceUtils.Enum("Public", value)));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TelrebexNum"), "TELREBEX_NUM"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRACKING_NUM"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Product"), "EXPRESS_NAME"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.RealWeight3"), "ACTUAL_WEIGHT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ScaleWeight"), "SCALE_WEIGHT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.VolumetricWeight"), "VOLUMETRIC_WEIGHT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LineOfCredit"), "CREDIT_LIMIT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", value => ResourceUtils.Enum("BillingMode", value)));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerBalance"), "CUSTOMER_BALANCE"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientMemo"), "CLIENTMEMO"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentNeeded"), "MY_AMOUNT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffAmount"), "DIFFER_AMOUNT"));
                txtColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffWeight"), "DIFFER_BILL_WEIGHT"));
            }

            // The export window opens non-modally and gets DataList itself as its source, not a
            // copy.
            ExportWindow view = new ExportWindow();
            (view.DataContext as ExportViewModel).DataSouce = DataList;
            (view.DataContext as ExportViewModel).Columns = txtColumns;
            (view.DataContext as ExportViewModel).Name = Language.Get("Lang.OrderFeeManagement");

            view.Show();
        }
        #endregion








        #region ============================================================================ 账单核查

        /// <summary>
        /// 提交账单核查
        /// </summary>
        public void ChargebackPost()
        {
            try
            {
                // Needs a loaded DataList; otherwise the exception goes to the catch below and its
                // message is shown.
                List<DataRow> rowList = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                if (rowList == null || rowList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // Only the first selected row is used, even when several rows are ticked.
                DataRow item = rowList[0];
                //订单放行才能提交账单差异
                int? isPublish = Converter.Convert<int?>(item["is_publish"]);
                // A null is_publish counts the same as unreleased.
                if (isPublish == null || isPublish != 1)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Msg.ReceiptPage5"));
                    return;
                }

                long? orderId = Converter.Convert<long?>(item["ORDER_ID"]);
                int? clientId = Converter.Convert<int?>(item["CLIENT_ID"]);
                string clientName = Converter.Convert<string>(item["CLIENT_NAME"]);
                string waybillNum = Converter.Convert<string>(item["WAYBILL_NUM"]);
                string payAccount = Converter.Convert<string>(item["PAY_ACCOUNT"]);

                // QueryBePaidFee returns 0 for a failed call or an exception, so any failure shows
                // the same message as an order with nothing payable.
                decimal? fee = QueryBePaidFee(orderId);
                if (fee == null || fee <= 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.Msg.ReceiptPage4"));
                    return;
                }

                // The dialog's view model receives the order, waybill, client, pay account and
                // payable amount; the list reloads only when the dialog returns true.
                AddChargebackWindow addChargebackWindow = new AddChargebackWindow();
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).OrderId = orderId;
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).WaybillNum = waybillNum;
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).ClientId = clientId;
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).ClientName = clientName;
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).PayAccount = payAccount;
                (addChargebackWindow.DataContext as AddChargebackWindowViewModel).Amount = fee;
                var dialogResult = addChargebackWindow.ShowDialog();

                if (dialogResult == true) Query("1");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 查询允许提交账单核查的费用
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        private decimal? QueryBePaidFee(long? orderId)
        {
            try
            {
                //初始化
                string json = JsonConvert.SerializeObject(new
                {
                    orderId = orderId
                });

                //解析和添加数据
                Result<decimal?> result = DataAccess.DataRequest.Post<decimal?>("/fm/orderFee/queryBePaidFee", json, 300000);
                // Posts {orderId} to /fm/orderFee/queryBePaidFee and returns the converted Data on
                // success, and 0 on a failed status or an exception.
                if (result.Status == "success")
                {
                    return Converter.Convert<decimal?>(result.Data);
                }
            }
            catch (Exception)
            {
                return 0;
            }

            return 0;
        }
        #endregion

        #region ============================================================================ 可用方法
        private static string GetTimeStamp()
        {
            // Current local time as yyyy-MM-dd HH:mm:ss on a 24-hour clock.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region ============================================================================ 查询费用列表

        /// <summary>
        /// 查询费用列表
        /// </summary>
        private void QueryFeeList(long? orderId)
        {
            try
            {

                // orderId is written into the SQL text, and a null id becomes 0. Lines are sorted
                // by ID and then by IS_PAYMENT descending.
                string strWhere = $@"SELECT T.ID,T.ORDER_ID,
                                                        T.TYPE AS ORDER_FEE_TYPE,
                                                        
                                                        T.MEMO,
                                                       
                                                        T.AMOUNT,
                                                        T.IS_PAYMENT,
                                                        T.MODIFY_DATE 
                                                        FROM T_ORDER_FEE T WHERE T.ORDER_ID={orderId ?? 0}  
                                                ORDER BY T.ID ASC,T.IS_PAYMENT DESC";
                // The IsSelected column is added here as well, so the detail grid can show
                // checkboxes like the main grid.
                OrderFeeData = DataAccess.DataRequest.Query(strWhere, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion









        #region ============================================================================ 账单导出

        /// <summary>
        /// 下载账单
        /// </summary>
        private void DownloadBill()
        {
            try
            {
                List<DataRow> rowList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//取选中的行
                if (rowList == null || rowList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // All selected rows must belong to one client: CLIENT_ID strings go into a set,
                // and more than one distinct value stops the download before any request.
                HashSet<string> clientIdSet = new HashSet<string>();
                List<long?> orderIdList = new List<long?>();
                for (int i = 0; i < rowList.Count; i++)
                {
                    DataRow item = rowList[i];
                    clientIdSet.Add(Converter.Convert<string>(item["CLIENT_ID"]));
                    orderIdList.Add(Converter.Convert<long?>(item["ORDER_ID"]));
                }

                if (clientIdSet.Count > 1)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseChackOneClientData"));
                    return;
                }

                ///设置 账单种类信息: languageType  1英文2中文
                var anony = new
                {
                    languageType = 2,
                    billType = 1,
                    orderIds = orderIdList
                };


                //初始化
                string json = JsonConvert.SerializeObject(anony);




                // The JSON with billType 1 and the selected order ids is built before the worker
                // starts; the worker only posts it and hands the Result to the completion handler.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (sender, e) =>
                {
                    try
                    {
                        IsLoading = true;

                        Result<object> result = DataAccess.DataRequest.Post<object>("/fm/orderFee/downloadBill", json, 300000);

                        e.Result = result;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                };

                bw.RunWorkerCompleted += (sender, e) =>
                {
                    Result<object> result = (Result<object>)e.Result;
                    IsLoading = false;
                    // A null result means the worker caught an exception and has already shown it.
                    if (result == null)
                    {
                        return;
                    }
                    if (result.Status == "success")
                    {
                        System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                        sfd.Filter = Language.Get("Lang.characters.3");
                        sfd.RestoreDirectory = true;
                        // The suggested name is OrderData- followed by the day as yyyyMMdd, a
                        // random non-negative int and .xlsx.
                        sfd.FileName = @"OrderData-" + DateTime.Now.ToString("yyyyMMdd") + new Random().Next().ToString() + ".xlsx";
                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Result Data is cast to string and Base64-decoded into the file
                            // bytes, only after the user has chosen a path.
                            byte[] data = Convert.FromBase64String((string)result.Data);
                            // An existing file at the chosen path is deleted first and then
                            // written fresh.
                            if (File.Exists(sfd.FileName))
                            {
                                File.Delete(sfd.FileName);
                            }
                            File.WriteAllBytes(sfd.FileName, data);

                            if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                // Process.Start opens the saved file with the program associated
                                // with its extension.
                                Process.Start(sfd.FileName);
                            }
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                    }
                };

                bw.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
