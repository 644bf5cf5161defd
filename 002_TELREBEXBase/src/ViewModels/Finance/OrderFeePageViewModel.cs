/*
 * Backs an order-fee list screen: it turns the bound filter properties into a parameterised Oracle
 * query, loads the result on a background worker into DataList in 5000-row windows, and keeps
 * TotalCount, TotalFee and TotalWeight in step with that table. Commands act either on the current
 * Row or on every row whose IsSelected column is true, and they post to server endpoints or open
 * modal windows filled from row values. After a successful action the screen either reloads
 * through Query("1") or calls RefreshSingleLine, which re-reads each affected order by id and
 * copies its columns back into the matching rows. The constructor must run first: it sets button
 * visibility from the user's permissions, wires every command and loads the destination and
 * order-status option lists that SelectDes and Query depend on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using TELREBEX.Base.Include;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;

using Newtonsoft.Json;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using Common;
using Common.Model;
using Common.Models;
using Common.Utils;
using Common.Export;
using System.Diagnostics;
using TELREBEX.Base.Views.WIN;
using TELREBEX.Base.Views.Finance;
using System.Text.RegularExpressions;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Holds the filter state, the loaded DataTable with its totals, and the commands of the
    /// order-fee screen; every property setter raises change notification through
    /// NotificationObject so the bound view updates.
    /// </summary>
    public class OrderFeePageViewModel : NotificationObject
    {
        public DelegateCommand AntiWriteOffCommand { get; private set; }
        public DelegateCommand ReceivableCommand { get; private set; }
        public DelegateCommand DateCommand { get; private set; }
        public DelegateCommand ModifyCommand { get; private set; }
        public DelegateCommand UpdateMemoCommand { get; private set; }
        public DelegateCommand CheckBillCommand { get; private set; }
        public DelegateCommand ResetBillWeightCommand { get; private set; }
        public DelegateCommand ResetChargedCommand { get; private set; }
        public DelegateCommand ReleaseCommand { get; private set; }
        public DelegateCommand ChangePeriodCommand { get; private set; }
        /// <summary>
        /// Takes a string: "1" reloads from the first row window, "2" appends the next window, and
        /// any other value re-runs the query without moving the window.
        /// </summary>
        public DelegateCommand<String> QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand ChangeRowVisilCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand ChargebackCommand { get; private set; }
        public DelegateCommand ExportBillCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand BatchAddOrderFeeCommand { get; private set; }
        public DelegateCommand OrderFeeInfoCommand { get; private set; }
        /// <summary>
        /// Bound to the same Query method as QueryCommand, so its command parameter follows the
        /// same "1"/"2" rules.
        /// </summary>
        public DelegateCommand<string> RefreshCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        public DelegateCommand<string> ManualModStatusCommand { get; private set; }
        public DelegateCommand CollectionCommand { get; private set; }
        public DelegateCommand SpecialPriceCommand { get; private set; }
        public DelegateCommand PaymentStatusCommand { get; private set; }



        /// <summary>
        /// Size of the first row window; a type "1" query copies it into PageArgument.RowsStart,
        /// while a type "2" append always advances by a fixed 5000 whatever this value is.
        /// </summary>
        private int _pageCount = 5000;

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
        }
        /// <summary>
        /// Starts on the receipt-date label; DateChange cycles it, and Query compares it with the
        /// localized labels to choose which date column BeginDate and EndDate filter, so it must
        /// hold exactly one of the Language.Get strings.
        /// </summary>
        private string _dateType = Language.Get("Lang.ReceiptDate");

        public string DateType
        {
            get { return _dateType; }
            set
            {

                _dateType = value;
                this.RaisePropertyChanged("DateType");
            }

        }


        /// <summary>
        /// When set, Query filters on the computed IS_PAYMENT_COMPLETED flag, which the SQL yields
        /// as '1' for a zero or fully paid total and '0' otherwise.
        /// </summary>
        private Int32? _settleFinish;

        public Int32? SettleFinish
        {
            get { return _settleFinish; }
            set
            {

                _settleFinish = value;
                this.RaisePropertyChanged("SettleFinish");
            }

        }

        private string _isVisi = "Visible";

        public string IsVisi
        {
            get { return _isVisi; }
            set
            {
                _isVisi = value;
                this.RaisePropertyChanged("IsVisi");
            }
        }

        /// <summary>
        /// Holds DataGrid row-detail mode names; ChangeRowVisil toggles it between "Collapsed" and
        /// "VisibleWhenSelected" and loads the fee lines when it opens.
        /// </summary>
        private string _rowDetailVisl = "Collapsed";

        public string RrowDetailVisl
        {
            get { return _rowDetailVisl; }
            set
            {
                _rowDetailVisl = value;
                this.RaisePropertyChanged("RrowDetailVisl");
            }
        }

        /// <summary>
        /// Chooses which number columns the Number text is matched against in Query: 0 waybill, 1
        /// tracking, 2 all six number columns together, 3 reference, 4 TELREBEX number, 5 lading, 6
        /// container; any other value adds no number filter.
        /// </summary>
        private int _numberType;

        public int NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                this.RaisePropertyChanged("NumberType");
            }
        }

        public string _number;

        /// <summary>
        /// Free text that Query splits on runs of whitespace, so "A1  B2" followed by a new line
        /// and "C3" becomes the three terms A1, B2 and C3, with empty pieces dropped.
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


        private string _billVisi;

        public string BillVisi
        {
            get { return _billVisi; }
            set
            {
                _billVisi = value;
                this.RaisePropertyChanged("BillVisi");
            }
        }

        /// <summary>
        /// Like the other IsHidden properties, holds a Visibility name set once in the constructor
        /// from the user's permissions; the AddChargeback permission is the one that shows this
        /// check-bill button.
        /// </summary>
        private string _isHiddenCheckBillCommand;

        public string IsHiddenCheckBillCommand
        {
            get { return _isHiddenCheckBillCommand; }

            set
            {
                _isHiddenCheckBillCommand = value;
                RaisePropertyChanged("IsHiddenCheckBillCommand");
            }
        }

        private string _isHiddenResetBillWeightCommand;

        public string IsHiddenResetBillWeightCommand
        {
            get { return _isHiddenResetBillWeightCommand; }

            set
            {
                _isHiddenResetBillWeightCommand = value;
                RaisePropertyChanged("IsHiddenResetBillWeightCommand");
            }
        }

        private string _isHiddenResetChargedCommand;

        public string IsHiddenResetChargedCommand
        {
            get { return _isHiddenResetChargedCommand; }

            set
            {
                _isHiddenResetChargedCommand = value;
                RaisePropertyChanged("IsHiddenResetChargedCommand");
            }
        }

        private string _isHiddenReleaseCommand;

        public string IsHiddenReleaseCommand
        {
            get { return _isHiddenReleaseCommand; }

            set
            {
                _isHiddenReleaseCommand = value;
                RaisePropertyChanged("IsHiddenReleaseCommand");
            }
        }

        private string _isHiddenChargebackCommand;

        public string IsHiddenChargebackCommand
        {
            get { return _isHiddenChargebackCommand; }

            set
            {
                _isHiddenChargebackCommand = value;
                RaisePropertyChanged("IsHiddenChargebackCommand");
            }
        }

        /// <summary>
        /// Collapsed in the constructor when the user has Q_Client, matching Query, which then
        /// forces the manager filter to the logged-in user's name and ignores ManagerNameId.
        /// </summary>
        private string _sHiddenManagermentCommand;
        public string IsHiddenManagermentCommand
        {
            get { return _sHiddenManagermentCommand; }
            set
            {
                _sHiddenManagermentCommand = value;
                RaisePropertyChanged("IsHiddenManagermentCommand");
            }
        }



        private string _isHiddenProductChannelTypeCommand;

        public string IsHiddenProductChannelTypeCommand
        {
            get { return _isHiddenProductChannelTypeCommand; }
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


        private string _selectionFormat;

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
        /// ClientId
        /// </summary>
        private int? _clientId;

        /// <summary>
        /// Set together with ClientName by Client() from the client selection window.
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

        /// <summary>
        /// ClientName
        /// </summary>
        private string _clientName;

        /// <summary>
        /// Query matches this exactly against the plain client name column Sclient_name, not
        /// against the feature-prefixed CLIENT_NAME the grid shows.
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

        /// <summary>
        /// BeginDate
        /// </summary>
        private DateTime? _beginDate;

        /// <summary>
        /// Lower bound for the column DataType selects; for receipt and generation dates it is
        /// bound as yyyy-MM-dd text and compared with to_char text, for business date it is bound
        /// as a DateTime.
        /// </summary>
        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                RaisePropertyChanged("BeginDate");
            }
        }

        /// <summary>
        /// EndDate
        /// </summary>
        private DateTime? _endDate;

        /// <summary>
        /// Upper bound for the DataType column; for business date Query adds one day and uses a
        /// strict less-than so that the whole end day is included.
        /// </summary>
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// ModelId
        /// </summary>
        private int? _modelId;

        /// <summary>
        /// Filters ot.express_id, the product channel id reached through the order's express model
        /// code.
        /// </summary>
        public int? ModelId
        {
            get { return _modelId; }
            set
            {
                _modelId = value;
                this.RaisePropertyChanged("ModelId");
            }
        }

        /// <summary>
        /// WaybillNum
        /// </summary>
        private string _waybillNum;

        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        /// <summary>
        /// TransferNum
        /// </summary>
        private string _transferNum;

        public string TransferNum
        {
            get { return _transferNum; }
            set
            {
                _transferNum = value;
                RaisePropertyChanged("TransferNum");
            }
        }

        /// <summary>
        /// Destination
        /// </summary>
        private string _des;

        /// <summary>
        /// Typed destination text: SelectDes filters the drop-down list with it, and Query matches
        /// it as a prefix of the destination country name.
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


        /// <summary>
        /// ManagerName
        /// </summary>
        private string _managerNameId;

        /// <summary>
        /// Manager filter, used only when the user lacks Q_Client and the value is neither blank
        /// nor the localized None entry.
        /// </summary>
        public string ManagerNameId
        {
            get { return _managerNameId; }
            set
            {
                _managerNameId = value;
                this.RaisePropertyChanged("ManagerNameId");
            }
        }

        /// <summary>
        /// True while a background list load or bill download runs; it is set inside DoWork and
        /// cleared in RunWorkerCompleted.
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

        private DataTable _dataList;
        /// <summary>
        /// Main grid table; besides the query columns it carries the IsSelected and CHECK_RESULT
        /// columns passed to DataRequest.Query, and the batch commands read IsSelected through
        /// bool.Parse, so each row's value must read as True or False.
        /// </summary>
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }
        private DataRowView _row;
        /// <summary>
        /// Current grid row, used by single-row commands such as AntiWriteOff, Receivable,
        /// ModifActualWeight, UpdateMemo and OrderFeeInfo, as opposed to the IsSelected checkboxes
        /// the batch commands use.
        /// </summary>
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        private DataTable _orderFeeData;
        /// <summary>
        /// Fee lines of a single order, filled by QueryFeeList when the row details are opened.
        /// </summary>
        public DataTable OrderFeeData
        {
            get
            {
                return _orderFeeData;
            }
            set
            {
                _orderFeeData = value;
                RaisePropertyChanged("OrderFeeData");
            }
        }


        private DataRowView _orderFeeRow;
        public DataRowView OrderFeeRow
        {
            get
            {
                return _orderFeeRow;
            }
            set
            {
                _orderFeeRow = value;
                RaisePropertyChanged("OrderFeeRow");
            }
        }


        private int? _isPayment;

        /// <summary>
        /// Query binds this value to ot.is_publish, the fee release flag.
        /// </summary>
        public int? IsPayment
        {
            get { return _isPayment; }
            set
            {
                this._isPayment = value;
                RaisePropertyChanged("IsPayment");
            }
        }

        private string _settler;

        /// <summary>
        /// Prefix match on the client's settler name.
        /// </summary>
        public string Settler
        {
            get { return _settler; }
            set
            {
                this._settler = value;
                RaisePropertyChanged("Settler");
            }
        }





        public string _clientMemo;

        /// <summary>
        /// Case-insensitive prefix match: Query upper-cases the text and compares it with
        /// upper(clientmemo).
        /// </summary>
        public string ClientMemo
        {
            get { return _clientMemo; }
            set
            {
                _clientMemo = value;
                RaisePropertyChanged("ClientMemo");
            }
        }



        private string _settlementMode;

        /// <summary>
        /// Exact match on the client's settlement_mode.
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


        private IList<IntEntry> _dataStatus;

        /// <summary>
        /// Order-status options; Query binds the Value of each selected entry, and a selected entry
        /// whose Value is null, or no selection at all, switches to excluding statuses 10, 11, 12
        /// and 70 instead.
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }

            set
            {
                _dataStatus = value;
                RaisePropertyChanged("DataStatus");
            }
        }



        private Boolean? _isReadOnlyTextBox;

        public Boolean? IsReadOnlyTextBox
        {
            get { return _isReadOnlyTextBox; }
            set { this._isReadOnlyTextBox = value; this.RaisePropertyChanged("IsReadOnlyTextBox"); }
        }


        private string _isHiddenAddCommand;

        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }


        private string _isHiddenUpdateCommand;

        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        private string _isHiddenExportCommand;

        public string IsHiddenExportCommand
        {
            get { return _isHiddenExportCommand; }
            set
            {
                _isHiddenExportCommand = value;
                RaisePropertyChanged("IsHiddenExportCommand");
            }
        }


        private IList<DestinationModel> _dataDes;

        /// <summary>
        /// Destination list shown in the drop-down; SelectDes rebuilds it from SaveDataDes on each
        /// call.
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


        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); }
        }

        private IList<DestinationModel> _saveDataDes;

        /// <summary>
        /// Full destination list loaded in the constructor; SelectDes only reads it, so every
        /// filter starts from the complete set.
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
        /// <summary>
        /// The paging and total properties raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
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
        /// Row count of DataList; Query sets it after each load and the remove and keep commands
        /// adjust it as rows leave the table.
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
        /// Sum of ACTUAL_WEIGHT over DataList; recomputed by Query and adjusted row by row in
        /// RemoveSelectedItem and KeepSelectedItem.
        /// </summary>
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

        private decimal? _totalFee;
        /// <summary>
        /// Sum of ORDER_AMOUNT over DataList, maintained the same way as TotalWeight.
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









        /// <summary>
        /// Sets every permission-driven button visibility before wiring the commands, loads the
        /// option lists and starts on page 1; no order data is loaded until a query command runs.
        /// </summary>
        public OrderFeePageViewModel()
        {

            // These three start visible; the remaining buttons start collapsed and are opened only
            // by the permission checks below.
            this.BillVisi = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            this.IsHiddenManagermentCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            this.IsHiddenProductChannelTypeCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;


            IsHiddenCheckBillCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;

            IsHiddenAddCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenResetBillWeightCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenResetChargedCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenReleaseCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            IsHiddenChargebackCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;


            // Permissions are looked up by their localized names; AddFee and UpdateFee each reveal
            // both the add and the update button, so either permission is enough.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddFee")))
            {
                IsHiddenAddCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;

                IsHiddenUpdateCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee")))
            {
                IsHiddenAddCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;

                IsHiddenUpdateCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }


            // The ImportFee permission is what controls the export button.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ImportFee")))
            {
                IsHiddenExportCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            // AddChargeback reveals both the chargeback and the check-bill buttons.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddChargeback")))
            {
                IsHiddenChargebackCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
                IsHiddenCheckBillCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ResetWeight")))
            {
                IsHiddenResetBillWeightCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ResetFee")))
            {
                IsHiddenResetChargedCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ReleaseFee")))
            {
                IsHiddenReleaseCommand = TELREBEX.Base.Models.VisibilityModel.VISIBLE;
            }

            // Q_Client hides the manager filter because Query then restricts results to the
            // logged-in user's own name.
            if (UserPermition.HasPermition("Q_Client"))
            {
                IsHiddenManagermentCommand = TELREBEX.Base.Models.VisibilityModel.COLLAPSED;
            }



            this.AntiWriteOffCommand = new DelegateCommand(this.AntiWriteOff);
            this.ReceivableCommand = new DelegateCommand(this.Receivable);
            this.DateCommand = new DelegateCommand(this.DateChange);
            this.QueryCommand = new DelegateCommand<String>(this.Query);
            this.ClientCommand = new DelegateCommand(this.Client);
            this.ExportCommand = new DelegateCommand<DataGrid>(Export);
            this.BatchAddOrderFeeCommand = new DelegateCommand(this.BulkAddCost);
            this.OrderFeeInfoCommand = new DelegateCommand(this.OrderFeeInfo);
            // QueryCommand and RefreshCommand both run Query with the command parameter as its
            // type.
            RefreshCommand = new DelegateCommand<string>(Query);


            this.ChargebackCommand = new DelegateCommand(ChargebackPost);

            this.SelectDesCommand = new DelegateCommand(SelectDes);
            // Two separate ProvideValue calls, so DataDes can be replaced by filtered lists while
            // SaveDataDes stays the full set.
            this.DataDes = new Destination().ProvideValue();
            this.SaveDataDes = new Destination().ProvideValue();

            this.UpdateMemoCommand = new DelegateCommand(this.UpdateMemo);

            this.CheckBillCommand = new DelegateCommand(CheckBill);

            this.ResetBillWeightCommand = new DelegateCommand(ResetBillWeight);
            this.ResetChargedCommand = new DelegateCommand(ResetCharged);
            this.ReleaseCommand = new DelegateCommand(Release);
            this.ChangePeriodCommand = new DelegateCommand(ChangePeriod);


            ChangeRowVisilCommand = new DelegateCommand(ChangeRowVisil);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);

            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);

            this.ModifyCommand = new DelegateCommand(this.ModifActualWeight);

            this.ExportBillCommand = new DelegateCommand(DownloadBill);

            this.CollectionCommand = new DelegateCommand(Collection);
            this.SpecialPriceCommand = new DelegateCommand(SpecialPrice);

            this.PaymentStatusCommand = new DelegateCommand(UpdatePaymentStatus);

            // Optional is set before ProvideValue is called; Query treats a selected status entry
            // with a null Value as the case with no specific status.
            var orderStatus = new OrderStatus();
            orderStatus.Optional = true;
            this.DataStatus = orderStatus.ProvideValue();

            this.CurrentPage = 1;
        }
        /// <summary>
        /// Reverses a write-off for the current row after an OK/Cancel confirmation, posting its
        /// order id and waybill number; success shows a toast and reloads from the first window, a
        /// failure reply shows a message box, and any exception is swallowed without feedback.
        /// </summary>
        private void AntiWriteOff()
        {
            try
            {
                //撤销核销
                if (Row == null)
                {
                    return;
                }
                if (MessageBox.Show(Language.Get("Lang.AntiWriteOffConfirm"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    var Json = JsonConvert.SerializeObject(new
                    {
                        orderId = Converter.Convert<Int32>(Row["ORDER_ID"]),
                        waybillNum = Converter.Convert<String>(Row["WAYBILL_NUM"])
                    });

                    // Like every server call in this class it passes 300000 as the last argument,
                    // and only a Status of exactly "success" counts as success.
                    var res = DataAccess.DataRequest.Post<Int32?>("/fm/orderFee/refund", Json, 300000);

                    if (res.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AntiWriteOffSuccess"));
                        this.Query("1");
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AntiWriteOffFailed"));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the modal receivable window filled from the current row's order id, client id,
        /// amount and settled flag; nothing is refreshed afterwards.
        /// </summary>
        public void Receivable()//催款
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                return;
            }
            ReceivableWindow rwind = new ReceivableWindow();
            (rwind.DataContext as ReceivableViewModel).OrderId = Converter.Convert<int>(Row["ORDER_ID"].ToString());
            (rwind.DataContext as ReceivableViewModel).ClientId = Converter.Convert<int>(Row["CLIENT_ID"].ToString());
            (rwind.DataContext as ReceivableViewModel).AmountReceivable = Converter.Convert<decimal?>(Row["ORDER_AMOUNT"].ToString());
            (rwind.DataContext as ReceivableViewModel).BillStatus = Converter.Convert<string>(Row["IS_PAYMENT_COMPLETED"].ToString());
            rwind.ShowDialog();
        }

        /// <summary>
        /// Cycles DateType receipt, then generation, then business, then back to receipt; a value
        /// matching none of the three labels is left as it is.
        /// </summary>
        public void DateChange()
        {
            if (DateType == Language.Get("Lang.ReceiptDate"))
            {
                DateType = Language.Get("Lang.DateOfGeneration");
            }
            else if (DateType == Language.Get("Lang.DateOfGeneration"))
            {
                DateType = Language.Get("Lang.BusinessDate");
            }
            else if (DateType == Language.Get("Lang.BusinessDate"))
            {
                DateType = Language.Get("Lang.ReceiptDate");
            }
        }

        /// <summary>
        /// Saves the ACTUAL_WEIGHT currently held in the selected row for its order; success
        /// reloads from the first window and exceptions are rethrown to the command caller.
        /// </summary>
        public void ModifActualWeight()//修改账单实际重量
        {
            try
            {
                if (Row == null)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                    return;
                }

                var Json = JsonConvert.SerializeObject(new
                {
                    orderId = Row["ORDER_ID"],
                    actualWeight = Row["ACTUAL_WEIGHT"]
                });

                var result = DataAccess.DataRequest.Post<Int32?>("/order/update", Json, 300000);

                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    this.Query("1");
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }


        /// <summary>
        /// Removes every checked row from DataList and subtracts each one's amount and weight from
        /// the totals, keeping the totals consistent without re-running the query.
        /// </summary>
        public void RemoveSelectedItem()//删除选中的项
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The selection is copied into a list first, so removing rows does not alter the
                // sequence being enumerated.
                var isSelectedItems = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (var item in isSelectedItems)
                {
                    // Lifted decimal? arithmetic: if the total or the row value is null the total
                    // becomes null. Example: TotalFee 100 with a removed row of 30 leaves 70.
                    TotalFee -= Converter.Convert<decimal?>(item["ORDER_AMOUNT"].ToString());
                    TotalWeight -= Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());

                    DataList.Rows.Remove(item);

                }
                // The count drops by the number of removed rows, e.g. 10 rows with 3 checked
                // leaves 7.
                TotalCount -= isSelectedItems.Count();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Replaces DataList with a new table holding only the checked rows and recomputes the
        /// totals from those rows alone.
        /// </summary>
        public void KeepSelectedItem()//保留已选中项
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var isSelectedItems = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable dataTable = new DataTable();
                // Clone copies the schema but no rows, so the new table keeps the same columns,
                // including IsSelected and CHECK_RESULT.
                dataTable = DataList.Clone();

                TotalWeight = 0;
                TotalFee = 0;

                foreach (var item in isSelectedItems)
                {
                    TotalFee += Converter.Convert<decimal?>(item["ORDER_AMOUNT"].ToString());
                    TotalWeight += Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"].ToString());

                    // Rows are copied by value through ItemArray because a DataRow already owned
                    // by one table cannot be added to another.
                    dataTable.Rows.Add(item.ItemArray);
                }

                // Assigning a new table raises the DataList change notification, so the grid
                // rebinds to the kept rows.
                DataList = dataTable;
                TotalCount = isSelectedItems.Count();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Toggles the row-detail mode; only when opening does it load the fee lines of the current
        /// Row, so selecting another row later does not reload them here.
        /// </summary>
        public void ChangeRowVisil()//转换行显示
        {

            if (RrowDetailVisl == "Collapsed")
            {
                RrowDetailVisl = "VisibleWhenSelected";
                if (Row != null)
                {

                    var orderId = Converter.Convert<Int64?>(Row["ORDER_ID"]);
                    // An order id that does not convert leaves the details open with whatever
                    // OrderFeeData already held.
                    if (orderId == null) return;
                    QueryFeeList(orderId);
                }
            }
            else
            {
                RrowDetailVisl = "Collapsed";
            }
        }
        /// <summary>
        /// 验单操作
        /// </summary>
        private void CheckBill()
        {
            // Recalculates each checked row's price on the server in a background worker and
            // writes the comparison into MY_AMOUNT, DIFFER_AMOUNT, DIFFER_BILL_WEIGHT and
            // CHECK_RESULT; rows are handled one after another and nothing is saved back.
            try
            {
                // The filter stays a lazy query: Count() runs it once here and the worker's
                // foreach runs it again, reading IsSelected at that later moment.
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
                if (dataList != null && dataList.Count() > 0)
                {
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            foreach (var item in dataList)
                            {
                                var orderId = Converter.Convert<long?>(item["ORDER_ID"]);
                                var actualOrderId = Converter.Convert<int?>(item["ORDER_ID"]);

                                var waybillNum = item["WAYBILL_NUM"].ToString();
                                var orderAmount = Converter.Convert<decimal?>(item["ORDER_AMOUNT"]);
                                var actualWeight = Converter.Convert<decimal?>(item["ACTUAL_WEIGHT"]);

                                // One price calculation request per order, with the id in the URL
                                // and an empty body.
                                var result1 = DataAccess.DataRequest.Post<Dictionary<string, object>>("/calculationOrder/price/" + orderId, "", 300000);//计算

                                if (result1.Status == "success")
                                {
                                    // Missing fee parts count as zero so the sum below always has
                                    // a value.
                                    var baseFee = Converter.Convert<decimal?>(result1.Data["baseFee"]) ?? 0.00m;
                                    var clearanceFee = Converter.Convert<decimal?>(result1.Data["clearanceFee"]) ?? 0.00m;
                                    var taxRefundFee = Converter.Convert<decimal?>(result1.Data["taxRefundFee"]) ?? 0.00m;
                                    var insuranceFee = Converter.Convert<decimal?>(result1.Data["insuranceFee"]) ?? 0.00m;
                                    var weight = Converter.Convert<decimal?>(result1.Data["weight"]) ?? 0.00m;

                                    // The four fees are summed, formatted with the "F" fixed-point
                                    // format and converted back, which rounds to the format's
                                    // number of decimals. Example: base 10, clearance 2, tax
                                    // refund 0.5 and insurance 1 give 13.50.
                                    decimal MyAmount = Converter.Convert<decimal>(string.Format("{0:F}", (baseFee + clearanceFee + taxRefundFee) + insuranceFee));

                                    item["MY_AMOUNT"] = MyAmount.ToString();
                                    // Positive differences mean the recalculated amount is higher
                                    // than the stored one; e.g. 13.50 against 12.00 stores 1.50.
                                    item["DIFFER_AMOUNT"] = (MyAmount - orderAmount).ToString();
                                    item["DIFFER_BILL_WEIGHT"] = (actualWeight - weight).ToString();

                                    // Codes: 3 when the recalculated amount is higher, 2 when
                                    // lower, 1 when equal; 0 only when the stored amount is null,
                                    // because every lifted comparison with null is false.
                                    if (MyAmount > orderAmount)
                                    {
                                        item["CHECK_RESULT"] = 3;//少算
                                    }
                                    else if (MyAmount < orderAmount)
                                    {
                                        item["CHECK_RESULT"] = 2;//多算
                                    }
                                    else if (MyAmount == orderAmount)
                                    {
                                        item["CHECK_RESULT"] = 1;//相等
                                    }
                                    else
                                    {
                                        item["CHECK_RESULT"] = 0;
                                    }
                                    //账单重量≠订单重量
                                    if (actualWeight != weight)
                                    {
                                        // Overrides the amount code, so 4 wins whenever the row's
                                        // actual weight differs from the recalculated weight,
                                        // including when the row weight is null.
                                        item["CHECK_RESULT"] = 4;
                                    }
                                }
                                else
                                {
                                    // A failed calculation leaves CHECK_RESULT untouched and puts
                                    // the server message into MY_AMOUNT instead.
                                    item["MY_AMOUNT"] = "Faild to Check Bill：" + result1.Message;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    // The completion toast appears even when some rows failed, since failures are
                    // recorded per row.
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        Toast.Show(Language.Get("Lang.RunSuccess"));
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.Get("Lang.RunFailed") + ":" + ex.Message);
            }
        }

        /// <summary>
        /// 重置账单重量
        /// </summary>
        private void ResetBillWeight()
        {
            // Sends the ids of all checked rows in one request to reset their weights, then
            // refreshes those rows from the database when the worker completes.
            try
            {
                // ToList takes a snapshot of the selection on the UI thread before the worker
                // starts.
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // Filled in DoWork and read in RunWorkerCompleted, which runs after DoWork has
                // finished, so the refresh sees the whole list.
                List<long?> orderIds = new List<long?> { };
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        foreach (var item in dataList)
                        {
                            orderIds.Add(Converter.Convert<Int64?>(item["ORDER_ID"]));
                        }
                        if (orderIds.Count == 0) { return; }
                        // The body is a bare JSON array of ids, e.g. [101,102].
                        var Json = JsonConvert.SerializeObject(orderIds);
                        var result = DataAccess.DataRequest.Post<Int32?>("/order/resetOrderWeight", Json, 300000);

                        if (result.Status != "success")
                        {
                            MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                };
                // Runs even after a failure reply, so the rows are refreshed to their current
                // database state either way.
                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    RefreshSingleLine(orderIds);
                };
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 重置账单金额
        /// </summary>

        private void ResetCharged()
        {
            // Recalculates the price of each checked row that is not fully paid, one request per
            // order in a background worker, then refreshes the rows that were posted.
            try
            {
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                List<long?> orderIds = new List<long?> { };
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        foreach (DataRow item in dataList)
                        {

                            int? isPaymentCompleted = Converter.Convert<int?>(item["IS_PAYMENT_COMPLETED"]);
                            // Rows with IS_PAYMENT_COMPLETED equal to 1 are skipped and, since
                            // only posted ids enter orderIds, are not refreshed either.
                            if (isPaymentCompleted != 1)
                            {
                                var orderId = Converter.Convert<Int64?>(item["ORDER_ID"]);
                                // A null id or a failed request ends the whole loop; the
                                // completion handler then refreshes only the ids gathered up to
                                // that point.
                                if (orderId == null) { return; }
                                orderIds.Add(orderId);
                                var result = DataAccess.DataRequest.Post<Int32?>("/fm/orderFee/UpdatePrice/" + orderId, "", 300000);
                                if (result.Status != "success")
                                {
                                    MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };

                // Same completion pattern as ResetBillWeight: toast, then an in-place refresh of
                // the collected ids.
                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    RefreshSingleLine(orderIds);
                };
                backgroundWorker.RunWorkerAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 发布账单
        /// </summary>
        private void Release()
        {
            // Releases the checked rows one request at a time on the UI thread; the first failure
            // shows its message and returns, so later rows are not tried and nothing is refreshed.
            try
            {
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                List<Int64?> orderIds = new List<long?> { };
                int successNum = 0;
                foreach (var item in dataList)
                {
                    var orderId = Converter.Convert<Int64?>(item["ORDER_ID"]);
                    // The id is recorded before posting, so on success every released row is
                    // refreshed.
                    orderIds.Add(orderId);
                    var Json = JsonConvert.SerializeObject(new
                    {
                        orderId = orderId
                    });

                    var result = DataAccess.DataRequest.Post<Int32?>("/fm/orderFee/releaseOrderFee", Json, 300000);
                    if (result.Status == "success")
                    {
                        successNum += 1;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed") + " " + result.Message);
                        return;
                    }
                }
                // Any failure returns earlier, so reaching this point with rows means every
                // request succeeded.
                if (successNum > 0)
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    RefreshSingleLine(orderIds);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 更换账期
        /// </summary>
        public void ChangePeriod()
        {
            // Opens the period-change window for the checked rows when none of them is fully paid,
            // passing a comma-joined id list, the first row's bill date and memo, and the type 1
            // processing log; after OK the rows are refreshed in place.
            try
            {


                // DataList is read without a null check; a null table throws and lands in the
                // catch, which shows the retry message.
                var checkedRows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                var dataList = checkedRows.Select(i => i["ORDER_ID"].ToString()).ToList();
                if (dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // A single fully paid row blocks the whole batch.
                if (checkedRows.Any(i => Converter.Convert<int?>(i["IS_PAYMENT_COMPLETED"]) == 1))
                {
                    MessageBox.Show(Language.Get("Lang.BillPaid"));
                    return;
                }

                var wind = new ChangePeriodWindow();

                var orderIds = "";
                // Example: ids 5 and 9 become "5,9"; a single id is passed on its own.
                if (dataList.Count > 1)
                {
                    orderIds = string.Join(",", dataList);
                }
                else
                {
                    orderIds = dataList[0].ToString();
                }

                (wind.DataContext as ChangePeriodWindowViewModel).OrderId = orderIds;
                (wind.DataContext as ChangePeriodWindowViewModel).BillDate = Converter.Convert<DateTime?>(checkedRows[0]["BILL_DATE"]);
                (wind.DataContext as ChangePeriodWindowViewModel).Memo = Converter.Convert<string>(checkedRows[0]["MEMO"]);


                // One ? placeholder per id, e.g. three ids give "in (?,?,?)", with the ids bound
                // in the same order.
                var query = $"select t.bill_date,\r\n" +
                            $"                                           t.modify_user,\r\n" +
                            $"                                           t.modify_date,\r\n" +
                            $"                                           t.memo from T_CLIENT_BILL_PROCESSING t where t.type=1 and t.order_id in (" + string.Join(",", dataList.Select(i => "?")) + ")";
                var dt = DataAccess.DataRequest.Query(query, dataList.ToArray<object>(), new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse }, true);
                if (dt.Rows.Count > 0)
                {
                    (wind.DataContext as ChangePeriodWindowViewModel).DataLog = dt;
                    // With three or more log rows the log area is collapsed.
                    if (dt.Rows.Count >= 3)
                    {
                        (wind.DataContext as ChangePeriodWindowViewModel).VisilLog = Visibility.Collapsed;
                    }
                }


                // Isbool tells the window whether it is editing several orders (true) or exactly
                // one (false).
                if (dataList.Count > 1)
                {
                    (wind.DataContext as ChangePeriodWindowViewModel).Isbool = true;
                }

                if (dataList.Count == 1)
                {
                    (wind.DataContext as ChangePeriodWindowViewModel).Isbool = false;
                }


                // Only an OK close refreshes; the ids are converted back from the strings
                // collected above.
                if (wind.ShowDialog() == true)
                {
                    var orderId1 = new List<Int64?>();
                    if (dataList.Count > 0)
                    {
                        foreach (var item in dataList)
                        {
                            orderId1.Add(Converter.Convert<Int64?>(item));
                        }
                    }
                    RefreshSingleLine(orderId1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.Get("Lang.Retry") + ex.Message);
            }

        }

        /// <summary>
        /// 修改备注
        /// </summary>
        private void UpdateMemo()
        {
            // Edits the fee memo of the current Row; after OK the new memo is written only into
            // the FEE_MEMO cell of the matching row, without re-reading the order.
            try
            {

                if (Row == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                var orderId = Converter.Convert<Int64?>(Row["ORDER_ID"]);
                var memo = Converter.Convert<string>(Row["FEE_MEMO"]);
                if (orderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                var wind = new UpdateBillMemoWindow();
                (wind.DataContext as UpdateBillMemoViewModel).OrderId = orderId;
                (wind.DataContext as UpdateBillMemoViewModel).Memo = memo;
                if (wind.ShowDialog() == true)
                {
                    var orderIds = new List<Int64?>();
                    orderIds.Add(orderId);
                    RefreshSingleLine(orderIds, "FEE_MEMO", (wind.DataContext as UpdateBillMemoViewModel).Memo);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 选择目的地
        /// </summary>
        private void SelectDes()
        {
            // Filters the destination drop-down from SaveDataDes and opens it; blank text restores
            // the full list.
            try
            {
                if (string.IsNullOrWhiteSpace(this.Des))
                {
                    this.DataDes = this.SaveDataDes;
                }
                else
                {
                    char[] text = this.Des.ToCharArray();

                    // Each character reassigns DataDes, so only the last character decides the
                    // filter: one in the CJK ideograph range U+4E00 to U+9FBB matches on the
                    // Chinese name, anything else on code or English name. Example: text ending in
                    // a Latin letter uses the code filter even after Chinese characters.
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] >= 0x4E00 && text[i] <= 0x9FBB)
                        {
                            this.DataDes = this.SaveDataDes.Where(p => p.Cname.Contains(this.Des)).ToList();
                        }
                        else
                        {
                            // Entries without a code are left out; the code match ignores case
                            // through ToUpper, while the English-name match is case-sensitive.
                            this.DataDes = this.SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(this.Des.ToUpper().Trim()) || P.Ename.Contains(this.Des.Trim()))).ToList();
                        }
                    }
                }
                // The drop-down opens whenever no exception occurred, even if the filter matched
                // nothing.
                this.IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }




        /// <summary>
        /// 批量添加费用
        /// </summary>
        public void BulkAddCost()
        {
            // Opens the batch-add window and reloads from the first window only when it closes
            // with OK.
            var wind = new OrderFeeBatchAddWindow();
            if (wind.ShowDialog() == true)
            {
                this.Query("1");
            }
        }

        /// <summary>
        /// 订单费用信息
        /// </summary>
        public void OrderFeeInfo()
        {

            // Without a current row nothing happens.
            if (this.Row == null)
            {
                return;
            }

            var wind = new OrderFeeInfoWindow();
            (wind.DataContext as OrderFeeInfoViewModel).OrderId = Converter.Convert<int?>(Row["ORDER_ID"]);

            // Row is read again after the dialog, so the refresh uses whichever row is current
            // when it closes.
            if (wind.ShowDialog() == true)
            {
                var orderId = Converter.Convert<Int64?>(Row["ORDER_ID"]);
                RefreshSingleLine(new List<Int64?> { orderId });
            }
        }


        /// <summary>
        /// 查询订单费用列表
        /// </summary>
        public void Query(string type)//按条件查询
        {
            // Builds the WHERE text and its parameter list side by side: each filter appends SQL
            // with ? placeholders and adds its values in the same order, so the order of these
            // blocks is the binding order and must stay aligned.
            var parameters = new List<object>();
            var whereStr = "";

            try
            {
                // Exact match on the client's plain name.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add(ClientName);
                    whereStr += $" and  ot.Sclient_name =  ?  ";
                }

                // For receipt and generation dates the column is rendered as yyyy-MM-dd text and
                // compared as strings, which sorts correctly because the format is fixed-width
                // year, month, day.
                if (DateType == Language.Get("Lang.ReceiptDate"))
                {
                    if (BeginDate != null)
                    {

                        string BeginDateString = BeginDate == null ? null : BeginDate?.ToString("yyyy-MM-dd");
                        parameters.Add(BeginDateString);
                        whereStr += $" and to_char(ot.bill_date,'yyyy-MM-dd')>= ?";
                    }

                    if (EndDate != null)
                    {
                        // The end bound carries a time part while the column text has none; as
                        // string comparison, a column day equal to the end day is a prefix of the
                        // bound text and so still counts as less than or equal.
                        string EndDateString = EndDate == null ? null : EndDate?.ToString("yyyy-MM-dd HH:mm:ss");
                        parameters.Add(EndDateString);
                        whereStr += $" and to_char(ot.bill_date,'yyyy-MM-dd')<= ?";
                    }
                }

                if (DateType == Language.Get("Lang.DateOfGeneration"))
                {
                    if (BeginDate != null)
                    {

                        string BeginDateString = BeginDate == null ? null : BeginDate?.ToString("yyyy-MM-dd");
                        parameters.Add(BeginDateString);
                        whereStr += $" and to_char(ot.create_date,'yyyy-MM-dd')>= ?";
                    }

                    if (EndDate != null)
                    {
                        string EndDateString = EndDate == null ? null : EndDate?.ToString("yyyy-MM-dd HH:mm:ss");
                        parameters.Add(EndDateString);
                        whereStr += $" and to_char(ot.create_date,'yyyy-MM-dd')<= ?";
                    }
                }

                // Business date truncates STORAGE_DATE to the day and binds DateTime values into
                // to_date.
                if (DateType == Language.Get("Lang.BusinessDate"))
                {
                    if (BeginDate != null)
                    {
                        parameters.Add(BeginDate);
                        whereStr += $"  and trunc(ot.STORAGE_DATE)>=to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                    }

                    if (EndDate != null)
                    {
                        // The end moves one day forward and is compared with a strict less-than;
                        // an end day D gives less than D+1, so all of day D is included when
                        // EndDate has no time part.
                        var string1 = DateTime.Parse(EndDate.ToString());
                        var string2 = string1.AddDays(1);
                        parameters.Add(string2);
                        whereStr += $" and trunc(ot.STORAGE_DATE)< to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                    }
                }


                var waybillNumStr = new List<string>();

                if (!string.IsNullOrWhiteSpace(Number))
                {
                    // Splits on runs of whitespace; the IgnoreCase option has no effect on the
                    // whitespace class.
                    foreach (var s in Regex.Split(Number, "\\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!s.ToString().Trim().Equals(""))
                        {
                            var numberWhere = s.ToString().Trim();
                            waybillNumStr.Add(numberWhere);
                        }
                    }
                }


                // Every getOracleSQLLike call gets the same term list and the shared parameter
                // list, so any values it binds follow the earlier filters in placeholder order;
                // type 2 joins six such conditions with OR.
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.waybill_num", parameters)} or  {TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.tracking_Num", parameters)} or  {TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.refer_num", parameters)} or {TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.telrebex_num", parameters)} or {TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "OT.LADING_NUM", parameters)} or {TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "OT.CONTAINER_NUM", parameters)}) ";
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.waybill_num", parameters)})";
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.tracking_Num", parameters)}) ";
                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.refer_num", parameters)})";
                    }
                }
                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "ot.telrebex_num", parameters)})";
                    }
                }
                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "OT.LADING_NUM", parameters)})";
                    }
                }
                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        whereStr += $"and ({TELREBEX.Base.Include.SqlUtils.getOracleSQLLike(waybillNumStr, "OT.CONTAINER_NUM", parameters)})";
                    }
                }


                // Filters on the product channel id.
                if (ModelId != null)
                {
                    parameters.Add(ModelId);
                    whereStr += $" and ot.express_id  = ?  ";
                }
                // Prefix match: the bound text is followed by || '%' in SQL, so "Ch" matches
                // destination names that start with Ch.
                if (!string.IsNullOrEmpty(Des))
                {
                    parameters.Add(Des);
                    whereStr += $"  and  ot.des like  ?  || '%' ";
                }

                // With Q_Client the manager filter is forced to the user name stored in
                // Application.Current.Properties["Name"], overriding ManagerNameId.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    whereStr += $" and ( ot.manager_name = ? )";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(ManagerNameId) && !ManagerNameId.Equals(Language.Get("Lang.None")))
                    {
                        parameters.Add(ManagerNameId);
                        whereStr += $" and ( ot.manager_name = ? )";
                    }
                }

                // Always restricts results to product channel type 2, with no parameter bound.
                whereStr += $" and ( ot.product_channel_type = 2 )";


                // IsPayment compares with the release flag is_publish.
                if (IsPayment != null)
                {
                    parameters.Add(IsPayment);
                    whereStr += $" and   ot.is_publish = ?  ";
                }


                if (!string.IsNullOrEmpty(ClientMemo))
                {
                    parameters.Add(ClientMemo.ToUpper());
                    whereStr += $" and upper(clientmemo) like ?||'%'";
                }

                if (!string.IsNullOrEmpty(Settler))
                {
                    parameters.Add(Settler);
                    whereStr += $" and ot.settler_name like ?||'%'";
                }

                if (!string.IsNullOrEmpty(SettlementMode))
                {
                    parameters.Add(SettlementMode);
                    whereStr += $" and ot.settlement_mode=?";
                }

                if (SettleFinish != null)
                {
                    parameters.Add(SettleFinish);
                    whereStr += $" and ot.IS_PAYMENT_COMPLETED=?";
                }

                // Selected status values are bound as an IN list, e.g. values 20 and 30 give "in
                // (?,?)"; a selected null Value or an empty selection excludes 10, 11, 12 and 70
                // instead, and a null DataStatus adds no status filter.
                if (DataStatus != null)
                {
                    var ii = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (ii.Count > 0)
                    {
                        if (!ii.Contains(null))
                        {
                            var size = "";

                            foreach (var n in ii)
                            {
                                parameters.Add(n);
                                // Each value adds ",?", and Substring(1) drops the leading comma.
                                size += ",?";
                            }

                            if (!size.Contains(Language.Get("Lang.None")))
                            {
                                whereStr += $"and ot.order_status in ({size.Substring(1)}) ";
                            }
                        }
                        else
                        {
                            whereStr += $"and ot.order_status not in (10,11,12,70) ";
                        }
                    }
                    else
                    {
                        whereStr += $"and ot.order_status not in (10,11,12,70) ";
                    }
                }

                // Type "1" sets the window to PageCount and 0 for a fresh load; type "2" moves the
                // previous start to the end and advances the start by 5000, so a "1" load gives
                // 5000/0 and the next "2" gives 10000/5000. Any other type keeps the last window.
                if (type == "1")
                {
                    PageArgument.RowsStart = this.PageCount;
                    PageArgument.RowsEnd = 0;
                }

                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }


                // The inner select joins orders with tracking, client, payment, balance, product
                // channel, country and paid-fee totals and computes derived columns; the outer
                // select adds three empty columns for CheckBill, lets the filters use computed
                // names such as order_status and is_payment_completed, and sorts newest order id
                // first.
                var ParamSql = $@"
                                     select
                                            ot.*,
                                            '' as MY_AMOUNT,
                                            '' as DIFFER_AMOUNT,
                                            '' as DIFFER_bill_weight
                                            from
                                            (select
                                            pay.restime,
                                            o.id order_id,
                                            o.STORAGE_DATE,
                                            o.client_id,
                                            o.bill_date,
                                            o.create_date,
                                            o.memo,
                                            e.name         express_name,
                                            e.id as  express_id,
                                            e.code as express_model_code,
                                            o.waybill_num,
                                            o.refer_num,
                                            o.tracking_num,
                                            O.telrebex_num,
                                             o.memo3 as FEE_MEMO,
                                             decode(o.oper_memo,'328','是','否') oper_memo,
                                             OTT.LADING_NUM,
                                             OTT.CONTAINER_NUM,
                                            o.actual_Weight,
                                            o.scale_Weight,
                                            o.volumetric_Weight,
                                            o.is_publish,
                                             o.IS_TAX,
                                             o.IS_INSURED,
                                           (select nvl(count(*),0) as count from t_client_bill_processing p where p.order_id=o.id and p.type=2) as Collection_times,
                                            o.VOLUMETRIC_WEIGHT_MODE,
                                            o.VOLUMETRIC_WEIGHT_DESCRIPTION,
                                            nvl(o.UNIT_PRICE,0.00) as UNIT_PRICE,
                                            o.status as order_status,
                                            e.type as product_channel_type,
                                            nvl(o.total_amount,0) as order_amount,
                                             ccc.name as des,
                                             NVL(OFF.TOTAL_IS_PAYMENT_FEE,0.00) AS ORDER_AMOUNT_PAID,
                                             (NVL(O.TOTAL_AMOUNT,0.00)-nvl(OFF.TOTAL_IS_PAYMENT_FEE,0.00)) AS ORDER_AMOUNT_NO_PAID,
                                                                                case
                                             when nvl(o.total_amount, 0.00) = 0 or (nvl(o.total_amount, 0.00) > 0 and
                                                  nvl(o.total_amount, 0.00) -
                                                  nvl(off.total_is_payment_fee, 0.00) = 0) then
                                              '1'
                                             else
                                              '0'
                                           end as is_payment_completed,
                                               concat(c.feature, c.name) client_name,
                                                 c.name Sclient_name,
                                                 c.memo clientmemo,
                                                 p.pay_account,
                                                 c.settlement_mode,
                                                 c.paydays,
                                                 c.credit_limit,
                                                 c.manager_name,
                                                 c.settler_name,
                                                 nvl(ca.amount, 0) Customer_Balance
                                            from t_order o
                                            LEFT JOIN T_ORDER_TRACKING OTT ON OTT.ORDER_ID=O.ID
                                            left join t_client c on o.client_id = c.id
                                            inner join t_client_payment p on p.client_id=c.id and p.bill_type is null
                                            left join t_payment pay on o.waybill_num=pay.tno
                                            left join t_cache_amount ca
                                                                on p.pay_account = ca.pay_account
                                            left join t_product_channel e on o.express_model_code = e.code
                                            LEFT JOIN (SELECT C.CODE,MIN(C.CNAME) AS NAME,COUNT(*) FROM T_COUNTRY C
                                                                    GROUP BY C.CODE HAVING COUNT(*)>=1) CCC ON CCC.CODE =O.DES
                                            left join (select sum(nvl(amount,0.00)) as total_is_payment_fee,
                                              order_id
                                            from t_order_fee
                                            where is_payment = 1 group by order_id)  off on off.order_id = o.id
                                            ) ot
                                               where 1=1  {whereStr} order by ot.order_id desc
                                        ";

                // SqlUtils.ConvertSql applies the current PageArgument window to the SQL; an empty
                // result means no query runs.
                string QuerySql = SqlUtils.ConvertSql(ParamSql, PageArgument.RowsStart, PageArgument.RowsEnd);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // A fresh load clears the current rows at once, before the background
                        // query returns.
                        DataList?.Clear();
                    }
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    // The query runs off the UI thread and its table travels back through
                    // e.Result; a failure leaves Result null, so the completion handler keeps
                    // DataList as it was.
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Set inside the worker and cleared only in the completion handler.
                            IsLoading = true;
                            DataTable dataTable = DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.CHECK_RESULT }, true);

                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        var dataTable = e.Result as DataTable;
                        if (dataTable != null)
                        {
                            // A fresh load, or any load with no table yet, replaces DataList; an
                            // append copies the new rows by value into the existing table; for any
                            // other type the table stays and only the totals are recomputed.
                            if (type == "1" || DataList == null)
                            {
                                DataList = dataTable;
                            }

                            else if (type == "2")
                            {
                                foreach (DataRow item in dataTable.Rows)
                                {
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }
                            // Totals are recomputed over the whole table, so after an append they
                            // cover every loaded window, not just the new rows.
                            TotalCount = DataList.Rows.Count;


                            // Compute with the filter "true" sums the column over every row; e.g.
                            // amounts 10, 20.5 and 0 give 30.5.
                            TotalFee = Converter.Convert<decimal?>(DataList.Compute("sum(ORDER_AMOUNT)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataList.Compute("sum(ACTUAL_WEIGHT)", "true").ToString());
                        }
                        // Cleared even when the load failed.
                        IsLoading = false;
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
        /// Copies the id and name from the client picker only on OK; a cancel leaves the previous
        /// filter in place.
        /// </summary>
        public void Client()
        {
            var wind = new ClientSelectWindow();
            var result = wind.ShowDialog();
            if (result==true)
            {
                ClientId = wind.ClientId;
                ClientName = wind.ClientName;
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        public void Export(DataGrid grid)
        {
            // Builds export columns from the grid's saved column settings, found by the grid's
            // ColumnManager id, and opens an export window over the full DataList.
            if (DataList == null || DataList.Columns.Count == 0)
            {
       
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }

            // A grid without an id, or without saved settings for it, leaves the column list empty
            // so the default set below is used.
            string id = (string)grid.GetValue(Common.Ext.ColumnManager.IdProperty);
            var columnsModel = SerializeUtils.Deserialize<Common.Ext.Models.ColumnSettingModel>();

            var columns = new List<Common.Ext.Models.Column>();
            if (columnsModel != null && id != null && columnsModel.Setting.ContainsKey(id))
            {
                columns = columnsModel.Setting[id];
            }

            var columnsList = new List<ExcelGridTextColumn>();

            // Columns holding codes get a converter that maps the stored value to display text
            // through ResourceUtils; others export their bound path as is. Headers are matched
            // against localized labels, so a header that no longer matches falls through to the
            // plain case.
            foreach (var column in columns)
            {
                if (column.Header.Equals(Language.Get("Lang.FeeReleaseStatus")))
                {
                    columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeReleaseStatus"), "IS_PUBLISH", value => ResourceUtils.Status("OrderFeeStatus", value)));
                }
                else
                if (column.Header.Equals(Language.Get("Lang.FeeIsSettled")))
                {
                    columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeIsSettled"), "IS_PAYMENT_COMPLETED", value => ResourceUtils.Enum("FeeIsSettled", value)));
                }
                else
                if (column.Header.Equals(Language.Get("Lang.OrderStatus")))
                {
                    columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderStatus"), "ORDER_STATUS", value => ResourceUtils.Status("Order", value)));
                }
                else
                if (column.Header.Equals(Language.Get("Lang.BuyInsurance")))
                {
                    columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.BuyInsurance"), "IS_INSURED", value => ResourceUtils.Enum("Public", value)));
                }
                else
                if (column.Header.Equals(Language.Get("Lang.SettlementMode")))
                {
                    columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", value => ResourceUtils.Enum("BillingMode", value)));
                }
                else
                {
                    columnsList.Add(new ExcelGridTextColumn(column.Header, column.Path));
                }
            }


            // Default column set used when no saved settings apply.
            if (columnsList.Count.Equals(0))
            {
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.BusinessDate"), "STORAGE_DATE"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountPeriod"), "PAYDAYS"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.CollectionTimes"), "COLLECTION_TIMES"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpirationDate"), "BILL_DATE"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeReleaseStatus"), "IS_PUBLISH", value => ResourceUtils.Status("OrderFeeStatus", value)));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderFee"), "ORDER_AMOUNT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo3"), "FEE_MEMO"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderPaiedTotalFee"), "ORDER_AMOUNT_PAID"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderNoPayTotalFee"), "ORDER_AMOUNT_NO_PAID"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.FeeIsSettled"), "IS_PAYMENT_COMPLETED", value => ResourceUtils.Enum("FeeIsSettled", value)));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.OrderStatus"), "ORDER_STATUS", value => ResourceUtils.Status("Order", value)));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.TaxRefundFee"), "IS_TAX"));
        
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.UnitPrice"), "UNIT_PRICE"));

                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.CalculationProcess"), "VOLUMETRIC_WEIGHT_DESCRIPTION"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRACKING_NUM"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.Product"), "EXPRESS_NAME"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.RealWeight3"), "ACTUAL_WEIGHT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.ScaleWeight"), "SCALE_WEIGHT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.VolumetricWeight"), "VOLUMETRIC_WEIGHT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.LineOfCredit"), "CREDIT_LIMIT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", value => ResourceUtils.Enum("BillingMode", value)));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.PayTime"), "BILL_DATE"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerBalance"), "CUSTOMER_BALANCE"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentNeeded"), "MY_AMOUNT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffAmount"), "DIFFER_AMOUNT"));
                columnsList.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffWeight"), "DIFFER_BILL_WEIGHT"));
            }

            // Show rather than ShowDialog, so the window stays open next to the page while reading
            // the live DataList.
            var dialog = new ExportWindow();
            (dialog.DataContext as ExportViewModel).DataSouce = DataList;
            (dialog.DataContext as ExportViewModel).Columns = columnsList;
            (dialog.DataContext as ExportViewModel).Name = Language.Get("Lang.OrderFeeManagement");
            dialog.Show();
        }

        /// <summary>
        /// 添加回款
        /// </summary>
        public void ChargebackPost()
        {
            // Uses only the first checked row even when several are checked; that row must be
            // released and have a positive amount still receivable before the window opens.
            try
            {
                // DataList is read without a null check; a null table throws and its message is
                // shown by the catch.
                var dataList = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                var row = dataList[0];

                // A missing or non-1 IS_PUBLISH stops the command with a message.
                var billStatus = Converter.Convert<int?>(row["IS_PUBLISH"]);
                if (!billStatus.HasValue || billStatus != 1)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.ReceiptPage5"));
                    return;
                }

                var orderId = Converter.Convert<Int64?>(row["ORDER_ID"]);
                var clientId = Converter.Convert<int?>(row["CLIENT_ID"]);
                var clientName = Converter.Convert<String>(row["CLIENT_NAME"]);
                var waybillNum = Converter.Convert<String>(row["WAYBILL_NUM"]);
                var payAccount = Converter.Convert<String>(row["PAY_ACCOUNT"]);


                //订单可以被回款的金额
                var beringMoney = this.QueryBePaidFee(orderId);
                // QueryBePaidFee returns 0 on a failure reply or an exception, so those cases also
                // show the nothing-to-receive message.
                if (!beringMoney.HasValue || beringMoney <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.Msg.ReceiptPage4"));
                    return;
                }

                var wind = new AddChargebackWindow();
                (wind.DataContext as AddChargebackWindowViewModel).OrderId = orderId;
                (wind.DataContext as AddChargebackWindowViewModel).WaybillNum = waybillNum;
                (wind.DataContext as AddChargebackWindowViewModel).ClientId = clientId;
                (wind.DataContext as AddChargebackWindowViewModel).ClientName = clientName;
                (wind.DataContext as AddChargebackWindowViewModel).PayAccount = payAccount;
                (wind.DataContext as AddChargebackWindowViewModel).Amount = beringMoney;
                // The window starts with the full receivable amount; OK refreshes only this
                // order's row.
                if (wind.ShowDialog() == true)
                {
                    var orderIds = new List<Int64?>();
                    orderIds.Add(orderId);
                    RefreshSingleLine(orderIds);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 订单可以被回款的金额
        /// </summary>
        private Decimal? QueryBePaidFee(Int64? orderId)
        {
            // Asks the server how much is still receivable on one order; returns the converted
            // data on success and 0.00 on a failure reply or any exception, so callers cannot tell
            // an error from nothing due.
            try
            {
                var Json = JsonConvert.SerializeObject(new
                {
                    orderId = orderId
                });

                var result = DataAccess.DataRequest.Post<Decimal?>("/fm/orderFee/queryBePaidFee", Json, 300000);
                if (result.Status == "success")
                {
                    return Converter.Convert<Decimal?>(result.Data);
                }
                else
                {
                    return 0.00m;
                }
            }
            catch (Exception)
            {
                return 0.00m;
            }
        }


        /// <summary>
        /// 获取当前时间
        /// </summary>
        /// <returns></returns>
        private static string GetTimeStamp()
        {
            // Local current time as yyyy-MM-dd HH:mm:ss.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 查询单号费用详细
        /// </summary>
        private void QueryFeeList(Int64? orderId)
        {
            // Loads all fee lines of one order into OrderFeeData, ordered by fee id; a null id is
            // bound as 0.
            try
            {
                string query = @"SELECT T.ID,T.ORDER_ID,
                                                        T.TYPE AS ORDER_FEE_TYPE,
                                                       
                                                        T.MEMO,
                                                      
                                                        T.AMOUNT,
                                                        T.IS_PAYMENT,
                                                        T.MODIFY_DATE 
                                                        FROM T_ORDER_FEE T WHERE T.ORDER_ID=?  
                                                ORDER BY T.ID ASC,T.IS_PAYMENT DESC";
                // Runs on the calling thread, unlike the background main list query.
                OrderFeeData = DataAccess.DataRequest.Query(query, new object[] { orderId ?? 0 }, new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DownloadBill()//下载账单
        {
            // Downloads one bill file for the checked rows: they must all belong to the same
            // client, the server returns the file as Base64 text, and the user chooses where to
            // save it.
            try
            {
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                // Client ids are compared as strings in a set, so several rows of one client count
                // once; more than one distinct id stops the download.
                HashSet<string> clientid = new HashSet<string>();
                var orderids = new List<Int64?>();
                for (int j = 0; j < dataList.Count(); j++)
                {
                    var today = dataList[j];
                    clientid.Add(Converter.Convert<string>(today["CLIENT_ID"]));
                    orderids.Add(Converter.Convert<Int64?>(today["ORDER_ID"]));
                }

                if (clientid.Count > 1) { MessageBox.Show(Language.Get("Lang.PleaseChackOneClientData")); return; }

                // The two _out fields are sent fixed at 2 together with the id list.
                var BillreportForm = new
                {
                    bill_report_form_type_out = 2,
                    excel_or_pdf_out = 2,
                    orderIds = orderids,
                };

                var Json = JsonConvert.SerializeObject(BillreportForm);

                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, e) =>
                {
                    try
                    {
                        IsLoading = true;
                        var result = DataAccess.DataRequest.Post<Object>("/fm/orderFee/downloadBill", Json, 300000);
                        e.Result = result;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                // e.Result is null when DoWork threw, and casting null succeeds, so that case only
                // clears IsLoading and returns.
                backgroundWorker.RunWorkerCompleted += (sender, e) =>
                {
                    var result = (Result<Object>)e.Result;
                    IsLoading = false;
                    if (result == null)
                    {
                        return;
                    }
                    if (result.Status == "success")
                    {
                        System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                        sfd.Filter = Language.Get("Lang.characters.3");
                        sfd.RestoreDirectory = true;
                        // The suggested name is OrderData- followed by today's yyyyMMdd, a random
                        // non-negative number and the .xlsx extension.
                        sfd.FileName = $"OrderData-{DateTime.Now.ToString("yyyyMMdd")}{new Random().Next().ToString()}.xlsx";

                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The reply data must be a Base64 string; FromBase64String throws on
                            // anything else.
                            byte[] bytes = Convert.FromBase64String((string)result.Data);

                            // An existing file at the chosen path is deleted before the bytes are
                            // written.
                            if (File.Exists(sfd.FileName))
                            {
                                File.Delete(sfd.FileName);
                            }

                            File.WriteAllBytes(sfd.FileName, bytes);
                            if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) ==
                                MessageBoxResult.Yes)
                            {
                                // Process.Start on the file path opens it with the program
                                // associated with its extension.
                                Process.Start(sfd.FileName);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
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
        /// 催账
        /// </summary>
        public void Collection()
        {
            // Adds a collection record for every checked, released row, one request each,
            // refreshing each successful row in place and listing failures in a text window at the
            // end.
            try
            {
                string isSuccess = "";
                // DataList is read without a null check, so a null table ends in the outer catch.
                var dataList = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList != null)
                {
                    foreach (var item in dataList)
                    {
                        var isPublish = Converter.Convert<int?>(item["IS_PUBLISH"].ToString());

                        // Unreleased rows are not sent; they add a line to the failure report
                        // instead.
                        if (isPublish != 1)
                        {
                            isSuccess = isSuccess + Language.Get("Lang.CollectionFailed") + ":" + Language.Get("Lang.OrderUnpublish") + "\r\n";
                            continue;
                        }

                        // orderId is converted to int? and widens to long? when added to the
                        // refresh list.
                        var BillAddParam = new
                        {
                            orderId = Converter.Convert<int?>(item["ORDER_ID"].ToString()),
                            memoType = 2,
                            billDate = Converter.Convert<DateTime?>(item["BILL_DATE"].ToString()),
                            isPublish = Converter.Convert<int?>(item["IS_PUBLISH"].ToString()),//账单状态
                            memo = Converter.Convert<String>(item["MEMO"].ToString()),
                        };

                        // An exception shows its message and ends the whole command, so later rows
                        // are skipped and no summary appears.
                        try
                        {
                            var Json = JsonConvert.SerializeObject(BillAddParam);
                            var res = DataAccess.DataRequest.Post<Int32?>("/fm/orderFee/addFeeProcessing", Json, 300000);
                            if (res.Status == "success")
                            {
                                var orderIds = new List<Int64?>();
                                orderIds.Add(BillAddParam.orderId);
                                RefreshSingleLine(orderIds);
                            }
                            else
                            {
                                isSuccess = isSuccess + Language.Get("Lang.CollectionFailed") + ":" + res.Message + "\r\n";
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    }

                    // Any collected failure text is shown in a text window; only a run with no
                    // failures shows the success toast.
                    if (!string.IsNullOrEmpty(isSuccess))
                    {
                        var wind = new Common.Views.TextWindow() { Text = isSuccess };
                        wind.ShowDialog();
                    }
                    else
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.CollectionSuccess"));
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

        private void SpecialPrice()
        {
            // Opens the special-price window for the first checked row only, filled with its
            // weight, unit price and paid flag; OK refreshes that row, and with nothing checked it
            // returns silently.
            try
            {
                var dataList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList == null || dataList.Count == 0)
                {
                    return;
                }
                var row = dataList[0];
                var orderId = Converter.Convert<Int64?>(row["ORDER_ID"].ToString());

                var array = new List<Int64?>();
                array.Add(orderId);

                var wind = new SpecialPriceWindow();
                (wind.DataContext as SpecialPriceWindowViewModel).RealWeight = Converter.Convert<Decimal?>(row["ACTUAL_WEIGHT"].ToString());
                (wind.DataContext as SpecialPriceWindowViewModel).UnitPrice = Converter.Convert<Decimal?>(row["UNIT_PRICE"].ToString());
                (wind.DataContext as SpecialPriceWindowViewModel).IsPaymentCompleted = Converter.Convert<int?>(row["IS_PAYMENT_COMPLETED"].ToString());
                (wind.DataContext as SpecialPriceWindowViewModel).Ids = array;
                if (wind.ShowDialog() == true)
                {
                    RefreshSingleLine(array);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 改变付款状态
        /// </summary>
        public void UpdatePaymentStatus()
        {
            // For each checked row, skips rows whose STATUS is 1 or whose THIS_BILL_AMOUNT is not
            // zero, then toggles PAYMENT_STATUS through /fm/clientBill/update; skipped and failed
            // rows are gathered into one text report, and exceptions are swallowed without a
            // message.
            try
            {
                string FeildList = "";
                var dataList = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (dataList != null)
                {
                    foreach (var item in dataList)
                    {
                        var billStatus = Converter.Convert<int?>(item["STATUS"].ToString());

                        //账单作废
                        if (billStatus == 1)
                        {
                            FeildList = FeildList + Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + item["BILL_NUM"].ToString() + "]:" + Language.Get("Lang.BillUnpublish") + "\r\n";
                            continue;
                        }

                        var theBillAmount = Converter.Convert<decimal?>(item["THIS_BILL_AMOUNT"].ToString());
                        if (theBillAmount != 0.00m)
                        {
                            FeildList = FeildList + Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + item["BILL_NUM"].ToString() + "]:" + Language.Get("Lang.UpdatePayStatusFail") + "\r\n";
                            continue;
                        }

                        // Toggle: a current PAYMENT_STATUS of 0 sends 1; any other value,
                        // including null, sends 0.
                        int paymentStatus = 0;
                        billStatus = Converter.Convert<int?>(item["PAYMENT_STATUS"].ToString());
                        if (billStatus == 0) { paymentStatus = 1; }
                        var Json = JsonConvert.SerializeObject(new
                        {
                            id = Converter.Convert<int?>(item["ID"].ToString()), //账单id
                            billDate = Converter.Convert<DateTime?>(item["BILL_DATE"].ToString()), //原账期
                            memo = Converter.Convert<string>(item["MEMO"].ToString()),//账单备注
                            paymentStatus//改变的状态
                        });

                        var result = DataAccess.DataRequest.Post<Object>("/fm/clientBill/update", Json, 300000);
                        if (result.Status == "success")
                        {
                            // Each success reloads the whole list from the first window.
                            Query("1");
                        }
                        else
                        {
                            FeildList = FeildList + Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + item["BILL_NUM"].ToString() + "]:" + result.Message + "\r\n";
                        }
                    }
                    if (!string.IsNullOrEmpty(FeildList))
                    {
                        var wind = new Common.Views.TextWindow() { Text = FeildList };
                        wind.ShowDialog();
                    }
                    else
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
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
        }

        /// <summary>
        /// 应收账款界面刷新赋值
        /// </summary>
        private void RefreshSingleLine(List<Int64?> orderIds, string paramName, object value)
        {
            // Sets one column to the given value in every row whose ORDER_ID matches one of the
            // ids, with no database read; null ids are ignored. Example: ids [7] with FEE_MEMO and
            // "urgent" changes only the memo cell of order 7.
            try
            {
                foreach (System.Data.DataRow row in DataList.Rows)
                {
                    var orderid = Converter.Convert<Int64?>(row["ORDER_ID"]);
                    foreach (var item in orderIds)
                    {
                        if (item != null)
                        {
                            if (item == orderid)
                            {
                                row[paramName] = value;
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
        /// 应收账款界面刷新赋值
        /// </summary>
        private void RefreshSingleLine(List<Int64?> orderIds)
        {
            // For each row whose ORDER_ID is in the list, re-reads that order through
            // queryOrderById and copies its columns back into the row; other rows and the totals
            // are left as they are. Each matching row costs one database query, and a null result
            // leaves that row unchanged.
            try
            {
                foreach (System.Data.DataRow row in DataList.Rows)
                {
                    var orderid = Converter.Convert<Int64?>(row["ORDER_ID"]);
                    foreach (var item in orderIds)
                    {
                        if (item != null)
                        {
                            if (item == orderid)
                            {
                                // The dictionary keys must match the upper-case row column names,
                                // since every listed column is copied by name.
                                Dictionary<string, Object> dic = queryOrderById(orderid);
                                if (dic != null)
                                {
                                    // Columns not listed here, such as CHECK_RESULT and the
                                    // MY_AMOUNT comparison columns, keep their current values.
                                    row["STORAGE_DATE"] = dic["STORAGE_DATE"];
                                    row["EXPRESS_NAME"] = dic["EXPRESS_NAME"];
                                    row["EXPRESS_MODEL_CODE"] = dic["EXPRESS_MODEL_CODE"];
                                    row["WAYBILL_NUM"] = dic["WAYBILL_NUM"];
                                    row["REFER_NUM"] = dic["REFER_NUM"];
                                    row["TRACKING_NUM"] = dic["TRACKING_NUM"];
                                    row["TELREBEX_NUM"] = dic["TELREBEX_NUM"];
                                    row["FEE_MEMO"] = dic["FEE_MEMO"];
                                    row["LADING_NUM"] = dic["LADING_NUM"];
                                    row["CONTAINER_NUM"] = dic["CONTAINER_NUM"];
                                    row["BILL_DATE"] = dic["BILL_DATE"];
                                    row["PAYDAYS"] = dic["PAYDAYS"];
                                    row["COLLECTION_TIMES"] = dic["COLLECTION_TIMES"];
                                    row["ACTUAL_WEIGHT"] = dic["ACTUAL_WEIGHT"];
                                    row["SCALE_WEIGHT"] = dic["SCALE_WEIGHT"];
                                    row["VOLUMETRIC_WEIGHT"] = dic["VOLUMETRIC_WEIGHT"];
                                    row["IS_PUBLISH"] = dic["IS_PUBLISH"];
                                    row["IS_TAX"] = dic["IS_TAX"];
                                    row["IS_INSURED"] = dic["IS_INSURED"];
                                    row["VOLUMETRIC_WEIGHT_MODE"] = dic["VOLUMETRIC_WEIGHT_MODE"];
                                    row["VOLUMETRIC_WEIGHT_DESCRIPTION"] = dic["VOLUMETRIC_WEIGHT_DESCRIPTION"];
                                    row["UNIT_PRICE"] = dic["UNIT_PRICE"];
                                    row["ORDER_STATUS"] = dic["ORDER_STATUS"];
                                    row["PRODUCT_CHANNEL_TYPE"] = dic["PRODUCT_CHANNEL_TYPE"];
                                    row["ORDER_AMOUNT"] = dic["ORDER_AMOUNT"];
                                    row["DES"] = dic["DES"];
                                    row["ORDER_AMOUNT_PAID"] = dic["ORDER_AMOUNT_PAID"];
                                    row["ORDER_AMOUNT_NO_PAID"] = dic["ORDER_AMOUNT_NO_PAID"];
                                    row["IS_PAYMENT_COMPLETED"] = dic["IS_PAYMENT_COMPLETED"];                                    
                                    // CLIENT_NAME receives the plain client name from
                                    // queryOrderById, while the list query builds it from the
                                    // client's feature and name.
                                    row["CLIENT_NAME"] = dic["CLIENT_NAME"];
                                    row["PAY_ACCOUNT"] = dic["PAY_ACCOUNT"];
                                    row["SETTLEMENT_MODE"] = dic["SETTLEMENT_MODE"];
                                    row["PAYDAYS"] = dic["PAYDAYS"];
                                    row["CREDIT_LIMIT"] = dic["CREDIT_LIMIT"];
                                    row["MANAGER_NAME"] = dic["MANAGER_NAME"];
                                    row["CUSTOMER_BALANCE"] = dic["CUSTOMER_BALANCE"];
                                    row["SETTLER_NAME"] = dic["SETTLER_NAME"];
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
        /// 通过订单号查询订单
        /// </summary>
        /// <param name="orderId"></param>
        private Dictionary<string, Object> queryOrderById(Int64? orderId)
        {
            // Reads one order with the same joins and computed columns as the list query, with the
            // id placed directly into the SQL text; any exception returns null, which
            // RefreshSingleLine treats as no change.
            try
            {
                string orderParamSql = string.Format($@"select
                                           o.id order_id,
                                            o.storage_date,
                                            o.client_id,
                                            o.bill_date,
                                            o.create_date,
                                            e.name         express_name,
                                            e.id as  express_id,
                                            e.code as express_model_code,
                                            o.waybill_num,
                                            o.refer_num,
                                            o.tracking_num,
                                            o.telrebex_num,
                                             o.memo3 as fee_memo,
                                             ott.lading_num,
                                             ott.container_num,
                                            o.actual_weight,
                                            o.scale_weight,
                                            o.volumetric_weight,
                                            o.is_publish,
                                             o.is_tax,
                                             o.is_insured,
                                            o.volumetric_weight_mode,
                                            o.volumetric_weight_description,
                                            nvl(o.unit_price,0.00) as unit_price,
                                            o.status as order_status,
                                            e.type as product_channel_type,
                                            nvl(o.total_amount,0) as order_amount,
                                             ccc.name as des,
                                          (select count(*) from t_client_bill_processing p where p.order_id=o.id and p.type=2) as Collection_times,
                                             nvl(off.total_is_payment_fee,0.00) as order_amount_paid,
                                             (nvl(o.total_amount,0.00)-nvl(off.total_is_payment_fee,0.00)) as order_amount_no_paid,
                                             case
                                             when nvl(o.total_amount, 0.00) = 0 or (nvl(o.total_amount, 0.00) > 0 and
                                                  nvl(o.total_amount, 0.00) -
                                                  nvl(off.total_is_payment_fee, 0.00) = 0) then
                                              '1'
                                             else
                                              '0'
                                           end as is_payment_completed,     
                                            c.name         client_name,
                                                 p.pay_account,
                                                 c.settlement_mode,
                                                 c.paydays,
                                                 c.credit_limit,
                                                 c.manager_name,
                                                 c.settler_name,
                                                 nvl(ca.amount, 0) customer_balance
                                            from t_order o
                                          
                                            left join t_order_tracking ott on ott.order_id=o.id
                                            left join t_client c on o.client_id = c.id
                                            inner join t_client_payment p on p.client_id=c.id and p.bill_type is null
                                            left join t_cache_amount ca
                                                                on p.pay_account = ca.pay_account
                                            left join t_product_channel e on o.express_model_code = e.code
                                            left join (select c.code,min(c.cname) as name,count(*) from t_country c
                                                                    group by c.code having count(*)>=1) ccc on ccc.code =o.des
                                            left join (select sum(nvl(amount,0.00)) as total_is_payment_fee,
                                              order_id
                                            from t_order_fee
                                            where is_payment = 1 group by order_id)  off on off.order_id = o.id where  o.id = {orderId}");

                //订单信息查询
                return DataAccess.DataRequest.QueryDictionary(orderParamSql);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
