/*
 * Backs an order-tracking list screen. It turns the filter properties bound to the view into a
 * parameterized Oracle query, runs that query on a BackgroundWorker, and publishes the rows as
 * DataTable together with a row count and the sums of amount and weight. The constructor sets
 * visibility flags from the user's permissions, loads the lookup lists for destinations, tracks,
 * statuses and product channels, and wires the commands. Text typed into the destination box
 * filters DesList from the cached SaveDes, and picking a destination reloads the product channels
 * that Query reads. The other commands open dialogs for client choice, tracking detail, bulk
 * adding and export, or trim the loaded rows by each row's IsSelected column.
 */
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using TELREBEX.Base.Utils;
using System.Windows.Controls;
using Common.Utils;
using Common.View;
using Common.Ext.Models;
using Common.Ext;
using Common.Model;
using Common.Models;
using TELREBEX.Base.Views.WIN;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Every property setter below calls RaisePropertyChanged from Prism's NotificationObject, so
    /// each change is pushed to the bound view.
    /// </summary>
    public class TelrebexOrderTrackManagementViewModel : NotificationObject
    {
        /// <summary>
        /// Export takes the DataGrid itself as its parameter so it can read the grid's
        /// column-layout id.
        /// </summary>
        public DelegateCommand<DataGrid> ExportsCommand { get; private set; }
        public DelegateCommand SelectDesCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// The string argument picks the mode: "1" runs a fresh query from the first row block, and
        /// "2" appends the next block of rows to the current DataTable.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand TrackCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand OrderInfoCommand { get; private set; }
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }
        public DelegateCommand BulkAddCommand { get; private set; }
        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand DesSelectionChangedCommand { get; private set; }
        /// <summary>
        /// Size of the first row block. Query("1") passes this value to the paging helper as
        /// RowsStart with RowsEnd 0. Query("2") then advances by a fixed 5000, whatever this value
        /// is.
        /// </summary>
        private int _pageCount = 5000;
        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; RaisePropertyChanged("PageCount"); }
        }


        private string _sHiddenManagermentCommand;
        /// <summary>
        /// Holds a VisibilityModel constant rather than a bool. The constructor collapses it for
        /// users with Q_Order, whose manager filter is fixed to their own name.
        /// </summary>
        public string IsHiddenManagermentCommand
        {
            get { return _sHiddenManagermentCommand; }
            set { _sHiddenManagermentCommand = value; RaisePropertyChanged("IsHiddenManagermentCommand"); }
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


        private string _isHiddenDeleteCommand;
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set { _isHiddenDeleteCommand = value; RaisePropertyChanged("IsHiddenDeleteCommand"); }
        }

        private string _totalFee = "0";
        /// <summary>
        /// Kept as text. It starts at "0" and is replaced by DataTable.Compute("sum(total_amount)")
        /// after each query and after each trim of the loaded rows.
        /// </summary>
        public string TotalFee
        {
            get { return _totalFee; }
            set { _totalFee = value; RaisePropertyChanged("TotalFee"); }
        }

        private string _totalWeight = "0";
        /// <summary>
        /// Recomputed at the same points as TotalFee, from the ACTUAL_WEIGHT column.
        /// </summary>
        public string TotalWeight
        {
            get { return _totalWeight; }
            set { _totalWeight = value; RaisePropertyChanged("TotalWeight"); }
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


        private bool _isLoading;
        /// <summary>
        /// Set to true inside the worker's DoWork and back to false in RunWorkerCompleted, so it
        /// stays true for the whole database call.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        private IList<DestinationModel> _saveDes;
        /// <summary>
        /// The unfiltered destination list. SelectDes filters it into DesList, or copies it back
        /// when the typed text is empty.
        /// </summary>
        public IList<DestinationModel> SaveDes
        {
            get { return _saveDes; }
            set { _saveDes = value; RaisePropertyChanged("SaveDes"); }
        }
        private IList<DestinationModel> _desList;
        public IList<DestinationModel> DesList
        {
            get { return _desList; }
            set { _desList = value; RaisePropertyChanged("DesList"); }
        }
        private bool _isDropDownOpen;
        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { _isDropDownOpen = value; RaisePropertyChanged("IsDropDownOpen"); }
        }

        private DataTable _dataTable;
        /// <summary>
        /// The loaded result rows. A fresh query replaces it, Query("2") appends to it,
        /// KeepSelectedItem swaps in a new table, and RemoveSelectedItem deletes rows from it in
        /// place.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; RaisePropertyChanged("DataTable"); }
        }

        private DataRowView _row;
        /// <summary>
        /// The currently selected grid row. Track and OrderInfo read its ID column and refuse to
        /// act when it is null.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        public int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); }
        }

        public string _expressModelCode;
        public string ExpressModelCode
        {
            get { return _expressModelCode; }
            set { _expressModelCode = value; RaisePropertyChanged("ExpressModelCode"); }
        }
        public string _clientName;
        /// <summary>
        /// Query matches this name exactly against c.name. It is set through the Client dialog.
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged("ClientName"); }
        }

        public int? _clientId;
        /// <summary>
        /// Filled by the Client dialog together with ClientName, but Query filters by the name
        /// only.
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }

        public bool _mixing = true;
        public bool Mixing
        {
            get { return _mixing; }
            set { _mixing = value; RaisePropertyChanged("Mixing"); }
        }
        public bool _waybillNumber;
        public bool WaybillNumber
        {
            get { return _waybillNumber; }
            set { _waybillNumber = value; RaisePropertyChanged("WaybillNumber"); }
        }
        public bool _transfernumber;

        public bool Transfernumber
        {
            get { return _transfernumber; }
            set { _transfernumber = value; RaisePropertyChanged("Transfernumber"); }
        }
        private int _numberType = 0;
        /// <summary>
        /// Chooses which column(s) the Number values are matched against: 0 waybill_num, 1
        /// tracking_Num, 2 all six number columns at once, 3 refer_num, 4 telrebex_num, 5
        /// OT.LADING_NUM, 6 OT.CONTAINER_NUM. Any other value adds no number filter.
        /// </summary>
        public int NumberType
        {
            get { return _numberType; }
            set { _numberType = value; RaisePropertyChanged("NumberType"); }
        }
        public string _number;
        /// <summary>
        /// May hold several numbers separated by any whitespace, including new lines. Query splits
        /// them and searches for each one.
        /// </summary>
        public string Number
        {
            get { return _number; }
            set { _number = value; RaisePropertyChanged("Number"); }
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
        /// The default string selects the CREATE_DATE branch of Query. The two other strings
        /// handled in Query's switch select OUT_DATE and SIGN_DATE. Any other non-empty value adds
        /// no date filter.
        /// </summary>
        public string _dateType = "业务日期";
        public string DateType
        {
            get { return _dateType; }
            set { _dateType = value; RaisePropertyChanged("DateType"); }
        }
        public DateTime? _startTime;
        /// <summary>
        /// Inclusive lower bound. Query compares it with the date column truncated to midnight.
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged("StartTime"); }
        }
        public DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged("EndTime"); }
        }

        /// <summary>
        /// Starts empty rather than null. Query uses it as an exact match on o.des, and
        /// DesSelectionChanged uses it as a C.CODE filter when it is not empty.
        /// </summary>
        public string _des = "";
        public string Des
        {
            get { return _des; }
            set { _des = value; RaisePropertyChanged("Des"); }
        }
        public int? _status;
        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        private ObservableCollection<ExpressModel> _dataExpressModel;
        /// <summary>
        /// Product channels shown with check boxes. Query builds an IN list from the Code of each
        /// selected entry.
        /// </summary>
        public ObservableCollection<ExpressModel> DataExpressModel
        {
            get { return _dataExpressModel; }
            set { _dataExpressModel = value; RaisePropertyChanged("DataExpressModel"); }
        }
        private bool _isDropDownOpenTrack;
        public bool IsDropDownOpenTrack
        {
            get { return _isDropDownOpenTrack; }
            set { _isDropDownOpenTrack = value; RaisePropertyChanged("IsDropDownOpenTrack"); }
        }
        private DataTable _dataTrack;
        /// <summary>
        /// Loaded once in the constructor from OrderTracks.
        /// </summary>
        public DataTable DataTrack
        {
            get { return _dataTrack; }
            set { _dataTrack = value; RaisePropertyChanged("DataTrack"); }
        }
        private IList<IntEntry> _dataStatus;
        /// <summary>
        /// Status entries with check boxes. Query turns the selected values into an o.status IN
        /// list. When nothing is selected, or a selected entry has a null value, statuses 70, 10,
        /// 11 and 12 are excluded instead.
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }
            set { _dataStatus = value; RaisePropertyChanged("dataStatus"); }
        }
        private string _trackName = "";
        public string TrackName
        {
            get { return _trackName; }
            set { _trackName = value; RaisePropertyChanged("TrackName"); }
        }
        private string _managerment;
        /// <summary>
        /// Manager-name filter. It is forced to the logged-in user's name for Q_Order users, and
        /// the value equal to the localized "All" text disables the filter.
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

        private bool? _isReadOnlyTextBox;
        public bool? IsReadOnlyTextBox
        {
            get
            {
                return _isReadOnlyTextBox;
            }
            set
            {
                _isReadOnlyTextBox = value;
                RaisePropertyChanged("IsReadOnlyTextBox");
            }
        }
        private int _pageSize;
        /// <summary>
        /// Like the paging properties after it, this raises PropertyChanged only when the value
        /// really changes.
        /// </summary>
        public int PageSize
        {
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    RaisePropertyChanged("PageSize");
                }
            }
            get
            {
                return _pageSize;
            }
        }
        private int _currentPage;
        public int CurrentPage
        {
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
            get
            {
                return _currentPage;
            }
        }

        private int _totalPage;
        public int TotalPage
        {
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
            get
            {
                return _totalPage;
            }
        }
        private int _totalCount;
        /// <summary>
        /// Set to the number of rows currently held in DataTable, not to a count reported by the
        /// database.
        /// </summary>
        public int TotalCount
        {
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
            get
            {
                return _totalCount;
            }
        }
        /// <summary>
        /// Every flag gets a default first and the permission checks then override it, so the
        /// checks below can only show the add, update and delete controls or hide the others.
        /// </summary>
        public TelrebexOrderTrackManagementViewModel()
        {
            IsHiddenManagermentCommand = VisibilityModel.VISIBLE;
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;

            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            // Users holding either of these two permissions do not see the product channel type
            // control.
            if (Common.UserPermition.HasPermition("Q_TELREBEX") || Common.UserPermition.HasPermition("Q_Overseas_warehouse"))
            {
                IsHiddenProductChannelTypeCommand = VisibilityModel.COLLAPSED;
            }
            // The names of the add, update and delete permissions are looked up through
            // Language.Get, so the check uses the text stored under each language key.
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddTracking")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateTracking")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteTracking")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }
            // Q_Order users see only their own customers. The manager filter is hidden and pinned
            // to Application.Current.Properties["Name"], which must be present, or ToString throws
            // out of the constructor. Query reads the same property again for these users.
            if (Common.UserPermition.HasPermition("Q_Order"))
            {
                IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
                Managerment = Application.Current.Properties["Name"].ToString();
            }
            // SaveDes keeps the full list that SelectDes filters into DesList.
            SaveDes = new Destination().ProvideValue();
            DesList = new Destination().ProvideValue();
            DataTrack = new OrderTracks().ProvideValue();
            SelectDesCommand = new DelegateCommand(SelectDes);
            ExportsCommand = new DelegateCommand<DataGrid>(Export);
            QueryCommand = new DelegateCommand<string>(Query);
            TrackCommand = new DelegateCommand(Track);
            ClientCommand = new DelegateCommand(Client);
            // A double-click on a row runs the same Track handler as the track button.
            MouseDoubleClickModifyCommand = new DelegateCommand(Track);
            BulkAddCommand = new DelegateCommand(BulkAdd);
            DataStatus = new OrderStatus() { Optional = true }.ProvideValue();
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            DesSelectionChangedCommand = new DelegateCommand(DesSelectionChanged);
            // The cast requires ProvideValue to return a List<ExpressModel>.
            // productListToObservableCollection then drops the items whose Type is 2.
            IList<ExpressModel> list = new ExpressProduct() { Optional = true }.ProvideValue();
            productListToObservableCollection((List<ExpressModel>)list);
        }
        /// <summary>
        /// Rebuilds DesList from SaveDes to match the text in Des and opens the drop-down. The
        /// filter is recomputed once per character of Des, always against the whole text, so the
        /// last character decides which rule applies. For example, "中A" ends in a Latin letter and
        /// uses the code/English-name rule. Empty text restores the full list, skips the loop and
        /// leaves the drop-down as it was.
        /// </summary>
        private void SelectDes()
        {
            try
            {
                if (string.IsNullOrEmpty(Des.ToString()))
                {
                    DesList = SaveDes;
                }
                char[] arr = Des.ToCharArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    // 0x4E00 to 0x9FBB covers most of the CJK Unified Ideographs block. A
                    // character in that range switches matching to the Chinese name Cname.
                    if (arr[i] >= 0x4e00 && arr[i] <= 0x9fbb)
                    {
                        DesList = SaveDes.Where((DestinationModel p) =>
                        {
                            return p.Cname.Contains(Des);
                        }).ToList();
                    }
                    else
                    {
                        DesList = SaveDes.Where((DestinationModel P) =>
    {
        // The code is compared with the trimmed text in upper case, and the English name with the
        // trimmed text as typed. Entries without a Code never match, even when their Ename would.
        return !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()));
    }).ToList();
                    }
                    IsDropDownOpen = true;
                }
            }
            catch (Exception e)
            {
                // A failure inside either filter, such as a null name, surfaces as a message box
                // and leaves DesList as it was.
                MessageBox.Show(e.Message);
            }
        }
        public void OrderInfo()
        {
            if (Row != null)
            {
                int? Id = Common.Utils.Converter.Convert<int?>(Row["ID"]);
                int? cdlientId = Common.Utils.Converter.Convert<int?>(Row["CLIENT_ID"]);
                if (Row["WAYBILL_NUM"] != null)
                {
                    string waybillNum = Row["WAYBILL_NUM"].ToString();
                }
            }
            else
            {
                // Without a selected row, the user is asked to check the data instead.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// Opens the client picker as a modal dialog. Only a true dialog result replaces ClientId
        /// and ClientName, so cancelling keeps the previous client filter.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow selectWindow = new ClientSelectWindow();
            bool? result = selectWindow.ShowDialog();
            if (result == true)
            {
                ClientId = Common.Utils.Converter.Convert<int?>(selectWindow.ClientId);
                ClientName = selectWindow.ClientName;
            }
        }
        /// <summary>
        /// Builds the export column list and opens the export window. If the user has saved a
        /// column layout for this grid's id, it is reused. Otherwise a fixed default list is used.
        /// With no loaded table, or one without columns, only the query-empty message is shown.
        /// </summary>
        private void Export(DataGrid grid)
        {
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }
            // The attached ColumnManager.IdProperty is the key that the saved column settings are
            // stored under.
            string dataGridName = (string)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel tracemodel = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (tracemodel != null && dataGridName != null && tracemodel.Setting.ContainsKey(dataGridName))
            {
                columns = tracemodel.Setting[dataGridName];
            }

            List<Common.Export.ExcelGridTextColumn> modeList = new List<Common.Export.ExcelGridTextColumn>();
            foreach (var item in columns)
            {
                // The state column is recognized by its localized header text. It is then exported
                // from STATUS through ResourceUtils.Status, which maps the stored value to display
                // text, instead of from the saved path.
                if (item.Header.Equals(Language.Get("Lang.State")))
                {
                    modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", value => ResourceUtils.Status("Order", value)));
                }
                else
                {
                    modeList.Add(new Common.Export.ExcelGridTextColumn(item.Header, item.Path));
                }

            }
            // Used when there is no saved layout for this grid, or when the saved layout has no
            // columns.
            if (modeList.Count.Equals(0))
            {
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.NumberOfdaysOfStagnation"), "DAYS"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", value => ResourceUtils.Status("Order", value)));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OperationSite"), "SITE_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRACKING_NUM"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.BusinessDate"), "CREATE_DATE"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OutDate"), "OUT_DATE"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "EXPRESS_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ServiceProvider"), "PROVIDER_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Client"), "CLIENT_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LastUpdateTime"), "TIME"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LastUpdatedLocation"), "LOCATION"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LatestTrackInformation"), "INFO"));
                modeList.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LatestTrackLocalInformation"), "LOCAL_INFO"));
            }
            // The export window is opened with Show, so it is non-modal and the user can keep
            // working on this screen.
            Common.Export.ExportWindow export = new Common.Export.ExportWindow();
            (export.DataContext as Common.Export.ExportViewModel).DataSouce = DataTable;
            (export.DataContext as Common.Export.ExportViewModel).Columns = modeList;
            (export.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.MainMenuItem.TelrebexOrderTrackManagement");
            export.Show();
        }
        /// <summary>
        /// Builds the WHERE text QueryWhere with positional ? markers while pushing each bound
        /// value onto parameters. The values must be added in the same order as their markers
        /// appear in the final SQL, which is why every filter adds its value and its text together.
        /// The full SQL is then passed through the paging helper and run on a BackgroundWorker. Any
        /// exception raised while the query is built is shown in a message box.
        /// </summary>
        public void Query(string type)
        {
            try
            {
                List<object> parameters = new List<object>();
                string QueryWhere = "";
                if (DataExpressModel != null)
                {
                    // A selected entry with a null Code turns the channel filter off. For selected
                    // codes A and B, parameters gets [A, B] and the text becomes "in (?,?)" once
                    // Substring(1) drops the leading comma.
                    List<string> expressModelCodes = DataExpressModel.Where(i => i.IsSelected).Select(i => i.Code).ToList<string>();
                    if (expressModelCodes.Count > 0 && !expressModelCodes.Contains(null))
                    {
                        string expressModelCodeParm = "";
                        foreach (var item in expressModelCodes)
                        {
                            parameters.Add(item);
                            expressModelCodeParm += ",?";
                        }
                        QueryWhere += string.Format("and o.express_model_code in ({0}) ", expressModelCodeParm.Substring(1));
                    }
                }
                if (!string.IsNullOrEmpty(ClientName) && ClientName != null)
                {
                    parameters.Add(ClientName);
                    QueryWhere += " and c.name=?  ";
                }
                List<string> conditions = new List<string>();
                // Splits on runs of whitespace. For example, "A1  B2\nC3" yields the conditions
                // A1, B2 and C3, and empty pieces are skipped.
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    foreach (string value in Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            string number = value.ToString().Trim();
                            conditions.Add(number);
                        }
                    }
                }

                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // C# evaluates these six arguments from left to right, so whatever each
                        // getOracleSQLLike call adds to parameters lands in the same order as its
                        // fragment in the text. The six column tests are joined with OR.
                        QueryWhere += string.Format("and ({0} or  {1}  or  {2} or {3} or {4} or {5}) ", SqlUtils.getOracleSQLLike(conditions, "o.waybill_num", parameters), SqlUtils.getOracleSQLLike(conditions, "o.tracking_Num", parameters), SqlUtils.getOracleSQLLike(conditions, "o.refer_num", parameters), SqlUtils.getOracleSQLLike(conditions, "o.telrebex_num", parameters), SqlUtils.getOracleSQLLike(conditions, "OT.LADING_NUM", parameters), SqlUtils.getOracleSQLLike(conditions, "OT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0})", SqlUtils.getOracleSQLLike(conditions, "o.waybill_num", parameters));
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0}) ", SqlUtils.getOracleSQLLike(conditions, "o.tracking_Num", parameters));
                    }
                }
                else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0})", SqlUtils.getOracleSQLLike(conditions, "o.refer_num", parameters));
                    }
                }
                else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0})", SqlUtils.getOracleSQLLike(conditions, "o.telrebex_num", parameters));
                    }
                }
                else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0})", SqlUtils.getOracleSQLLike(conditions, "OT.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        QueryWhere += string.Format("and ({0})", SqlUtils.getOracleSQLLike(conditions, "OT.CONTAINER_NUM", parameters));
                    }
                }
                
                // Each bound is compared with the date column truncated to midnight, while the
                // bound keeps its time part. A StartTime with a non-zero time therefore excludes
                // its own day, and an EndTime with a non-zero time still includes its day.
                if (!string.IsNullOrEmpty(DateType))
                {

                    switch (DateType)
                    {
                        case "业务日期":
                            if (StartTime != null)
                            {
                                // The invariant culture keeps the text in the exact shape of the
                                // to_date mask, whatever the UI culture is.
                                string strStartTime = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strStartTime);
                                QueryWhere += " and trunc(o.CREATE_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                string strEndTime = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strEndTime);
                                QueryWhere += " and trunc(o.CREATE_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;
                        case "出库日期":
                            if (StartTime != null)
                            {
                                string strStartTime = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strStartTime);
                                QueryWhere += " and trunc(o.OUT_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                string strEndTime = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strEndTime);
                                QueryWhere += " and trunc(o.OUT_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;
                        case "签收日期":
                            if (StartTime != null)
                            {
                                string strStartTime = StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strStartTime);
                                QueryWhere += " and trunc(o.SIGN_DATE) >= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            if (EndTime != null)
                            {
                                string strEndTime = EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                parameters.Add(strEndTime);
                                QueryWhere += " and trunc(o.SIGN_DATE) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                            }
                            break;

                    }
                }

                if (!string.IsNullOrEmpty(Des))
                {
                    parameters.Add(Des);
                    QueryWhere += " and o.des=?  ";
                }
                // With no status selected, or with a selected entry whose value is null, statuses
                // 70, 10, 11 and 12 are excluded. Otherwise only the selected values are allowed.
                // If DataStatus itself is null, no status filter is added at all.
                if (DataStatus != null)
                {
                    List<int?> datas = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList<int?>();
                    if (datas.Count > 0)
                    {
                        if (!datas.Contains(null))
                        {
                            string dataStatus = "";
                            foreach (var item in datas)
                            {
                                parameters.Add(item);
                                dataStatus += ",?";
                            }
                            if (!dataStatus.Contains(Language.Get("Lang.None")))
                            {
                                QueryWhere += string.Format("and o.status in ({0}) ", dataStatus.Substring(1));
                            }
                        }
                        else
                        {
                            QueryWhere += string.Format("and o.status not in (70,10,11,12)");
                        }
                    }
                    else
                    {
                        QueryWhere += string.Format("and o.status not in (70,10,11,12) ");
                    }
                }
                // Q_Order users are always limited to customers whose manager name equals their
                // own login name, whatever Managerment holds. Other users get a prefix match on
                // Managerment.
                if (Common.UserPermition.HasPermition("Q_Order"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    QueryWhere += " and ( c.manager_name = ? )";
                }
                else if (!string.IsNullOrEmpty(Managerment) && !Managerment.Equals(Language.Get("Lang.All")))
                {
                    parameters.Add(Managerment);
                    QueryWhere += string.Format("and c.manager_name like ? || '%'");
                }
		// If no filter was added other than the default status exclusion, the result is limited to
		// orders created in the last 30 days. For example, with nothing entered and no status
		// selected, QueryWhere holds only the exclusion, which is empty after Replace and Trim, so
		// the limit is added. The channel TYPE filter is appended after this check, so it does not
		// count as a filter here.
		if (QueryWhere.Replace("and o.status not in (70,10,11,12)", "").Trim() == "")
                {
                    QueryWhere += string.Format(" AND TRUNC(o.CREATE_DATE)>SYSDATE-30 ");
                }
                // Paging bounds are handed to SqlUtils.ConvertSql. A fresh query starts at
                // PageCount/0. Each "2" moves the window: RowsEnd becomes the previous RowsStart
                // and RowsStart grows by 5000, so the sequence is 5000/0, 10000/5000, 15000/10000.
                // Any other type value reuses the current bounds.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }
                QueryWhere += " and ( m.TYPE = 1 )";
                // The inner select joins each order to its channel, client, tracking row and a
                // country name, with MIN(CNAME) giving one name per country code. It is then
                // joined to each order's newest tracking item, chosen by row_number ordered by
                // time descending. Because tmp.id = a.order_id is an inner join, orders without
                // any tracking item are not returned. DAYS is the number of days since that newest
                // item, rounded up, and is 0 for statuses 50, 60 and 70.
                string sql = string.Format(@"SELECT * FROM (select tmp.*,
       decode(tmp.status, 50, 0, 60, 0, 70, 0, ceil(sysdate - a.time)) days,
       a.time,
       a.location,
       a.info,
       a.local_info
  from (select * from(select o.status,
                       o.id,
                       o.client_id,
                       o.waybill_num,
                       o.tracking_num,
                       o.actual_weight,
                       o.total_amount,
                       o.create_date,
                       o.create_user,
                       o.STORAGE_DATE,
                       o.SIGN_DATE,
                        o.OUT_DATE,
                       o.memo1,
                       o.memo2,
                       o.memo3,
                       o.memo4,
                       o.memo5,
                       c.manager_name,
                       o.CHECK_IN_SITE as SITE_NAME,
                       m.name         express_name,
                       CC.NAME  as des,
                       c.             name client_name,
                       c.service_user_name
                  from t_order o
                                           left join t_product_channel m on m.code = o.express_model_code
                                           left join t_client c on  o.client_id = c.id
                                           left join t_order_tracking ot on  ot.order_id=o.id 
 LEFT JOIN (SELECT C.CODE,MIN(C.CNAME) AS NAME,COUNT(*) FROM T_COUNTRY C
                               GROUP BY C.CODE HAVING COUNT(*)>=1) CC ON CC.CODE =O.DES

where 1=1
                  
                   {0}
                 order by o.id desc)) tmp,
    
       (select *
          from (select 
                 ot. id,
                 ot.order_id,
                 ot.time,
                 ot.location,
                 ot.local_info,
                 ot.info,
                 row_number() over(partition by ot.order_id order by ot.time desc) rn
                  from t_tracking_item ot)
         where rn = 1) a
 where 1=1
   and tmp.id = a.order_id) where 1=1   order by  id desc ", QueryWhere);
                // The WHERE text is already in sql. This call passes the statement and the current
                // row bounds to SqlUtils.ConvertSql.
                string QuerySql =
                    SqlUtils.ConvertSql(string.Format(sql, QueryWhere), PageArgument.RowsStart, PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A fresh query empties the current rows straight away, before the background
                    // load begins.
                    if (type == "1")
                    {
                        DataTable?.Clear();
                    }
                    // The database call runs off the UI thread. If it throws, the message is shown
                    // and e.Result stays null, so the completion handler leaves DataTable
                    // untouched and only clears IsLoading.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable dataTable = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    // BackgroundWorker raises this on the thread that started it. A fresh query,
                    // or a missing table, replaces DataTable. A "2" result is appended row by row
                    // through ItemArray, which needs both tables to have the same column order.
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = dataTable;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow item in dataTable.Rows)
                                {
                                    DataTable.Rows.Add(item.ItemArray);
                                }
                            }

                            // The totals cover every row now loaded, across all appended blocks.
                            // The "true" filter of Compute matches every row.
                            TotalCount = DataTable.Rows.Count;
                            TotalFee = DataTable.Compute("sum(total_amount)", "true").ToString();
                            TotalWeight = DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString();
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }


            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Opens the tracking-detail dialog as a modal window for the ID of the selected row.
        /// Without a selected row it shows the check-data message.
        /// </summary>
        public void Track()
        {
            int? selectedOrderId = null;
            selectedOrderId = null;
            if (Row != null)
            {

                selectedOrderId = Common.Utils.Converter.Convert<int?>(Row["ID"]);
                OrderTrackingWindow childWindow = new OrderTrackingWindow();
                (childWindow.DataContext as OrderTrackingViewModel).Id = selectedOrderId;
                childWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// Collects the WAYBILL_NUM of every row whose IsSelected is true, each followed by CRLF,
        /// and pre-fills the bulk-add dialog with them. For example, selected A and B give
        /// "A\r\nB\r\n". Each row's IsSelected must hold text that bool.Parse accepts. A true
        /// dialog result reloads the list from the first block.
        /// </summary>
        public void BulkAdd()
        {
            List<object> parameters = new List<object>();
            string waybillNum = "";
            if (DataTable != null)
            {
                List<string> waybillNums = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))
                    .Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                if (waybillNums.Count > 0)
                {
                    foreach (var item in waybillNums)
                    {
                        waybillNum = waybillNum + item + "\r\n";
                    }
                }
            }
            OrderTrackBulkAddWindow childWindow = new OrderTrackBulkAddWindow();
            (childWindow.DataContext as OrderTrackBulkAddViewModel).WaybillNum = waybillNum;
            bool? dialogResult = childWindow.ShowDialog();
            if (dialogResult == true)
            {
                Query("1");
            }
        }

        /// <summary>
        /// Deletes the checked rows from the loaded table only; the database is not touched. The
        /// rows are first gathered into a list, because removing rows from DataTable.Rows while
        /// still enumerating it would break the enumeration. Counts and totals are then recomputed.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                List<DataRow> notSelected = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (DataRow item in notSelected)
                {
                    DataTable.Rows.Remove(item);
                }
                TotalCount = DataTable.Rows.Count;
                TotalFee = DataTable.Compute("sum(total_amount)", "true").ToString();
                TotalWeight = DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Replaces the table with one holding only the checked rows. Clone copies the schema
        /// without any rows, and each selected row is copied in by ItemArray. Assigning DataTable
        /// raises PropertyChanged, so the grid rebinds. For example, 10 loaded rows with 3 checked
        /// leave 3 rows, and the totals are recomputed over those 3.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    return;
                }
                List<DataRow> selectItems = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable newTable = new DataTable();
                newTable = DataTable.Clone();
                foreach (DataRow row in selectItems)
                {
                    newTable.Rows.Add(row.ItemArray);
                }
                DataTable = newTable;
                TotalCount = DataTable.Rows.Count;
                TotalFee = DataTable.Compute("sum(total_amount)", "true").ToString();
                TotalWeight = DataTable.Compute("sum(ACTUAL_WEIGHT)", "true").ToString();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Reloads the product channel list for the chosen destination. It keeps active channels of
        /// TYPE 1 that have an active country link, limited to that country code when Des is set.
        /// The new collection replaces the old one, so earlier check-box choices are lost.
        /// </summary>
        private void DesSelectionChanged()
        {
            string QueryDestination = "";
            if (!string.IsNullOrEmpty(Des))
            {
                // Des is placed into the SQL text rather than bound as a parameter. Single quotes
                // are doubled so the value stays one string literal: O'X becomes 'O''X'.
                QueryDestination = string.Format(" AND C.CODE = '{0}' ", Des.Replace("'", "''"));
            }
            try
            {
                string selectExpressProduct = string.Format(@"SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.DELIVERY_TYPE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS=1 AND T.TYPE = 1  AND T.ID IN
                         (SELECT DISTINCT PC.PRODUCT_CHANNEL_ID FROM T_PRODUCT_CHANNEL_COUNTRY PC
                         LEFT JOIN T_COUNTRY C ON  C.ID=PC.COUNTRY_ID WHERE PC.STATUS=1   {0} ) ", QueryDestination);
                DataTable dt = DataRequest.Query(selectExpressProduct);
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        ExpressModel item = new ExpressModel()
                        {
                            Id = Common.Utils.Converter.Convert<int?>(dr["ID"] == null ? null : dr["ID"]),
                            Code = Common.Utils.Converter.Convert<string>(dr["CODE"] == null ? "" : dr["CODE"]),
                            Name = Common.Utils.Converter.Convert<string>(dr["NAME"] == null ? "" : dr["NAME"]),
                            DeliveryType = Common.Utils.Converter.Convert<int?>(dr["DELIVERY_TYPE"] == null ? 1 : dr["DELIVERY_TYPE"])
                        };
                        DataExpressModel.Add(item);
                    }
                }
                else
                {
                    // No matching channels leave an empty list, so Query then adds no channel
                    // filter.
                    DataExpressModel = new ObservableCollection<ExpressModel>();
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Copies the product list into DataExpressModel and leaves out every item whose Type is 2.
        /// </summary>
        private void productListToObservableCollection(List<ExpressModel> list)
        {
            if (list == null)
            {
                DataExpressModel = new ObservableCollection<ExpressModel>();
            }
            DataExpressModel = new ObservableCollection<ExpressModel>();
            foreach (ExpressModel item in list)
            {
                if (item.Type != 2)
                {
                    DataExpressModel.Add(item);
                }
            }
        }
    }
}
