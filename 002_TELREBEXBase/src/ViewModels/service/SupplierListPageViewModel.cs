/*
 * Backs a WPF page that lists packing-list rows joined with their orders, product channels and
 * clients, and lets the user filter, load, trim, snapshot, delete and bulk-import them. Query
 * builds a WHERE clause with positional parameters, runs the SQL on a BackgroundWorker, and either
 * replaces or appends to the DataTable the grid works on, using row windows kept in the shared
 * PageArgument. Each action that changes the loaded rows recomputes TotalCount, TotalFee and
 * TotalWeight from the rows present. Row selection is read from each row's IsSelected column,
 * which the remove, keep, snapshot and delete actions all depend on. After a successful change,
 * Add, Update, Delete and Import call Query("1"), so the grid reloads from its first window.
 */
using Common;
using Common.Model;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Service;
using TELREBEX.Base.Views.WIN;
using TELREBEX.Base.Views.WIN.Order;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;

namespace TELREBEX.Base.ViewModels.service
{
    /// <summary>
    /// Raises change notifications through Prism's NotificationObject; setters that compare before
    /// assigning raise nothing when the value is unchanged.
    /// </summary>
    public class SupplierListPageViewModel : NotificationObject
    {
        public SupplierListPageViewModel()
        {
            // The permission names checked below are whatever Language.Get returns for the given
            // resource keys, so role setup and language resources have to agree.
            IsHiddenAddCommand = VisibilityModel.COLLAPSED;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            // Every button starts hidden, and each permission check shows its own button.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddSupplierList")))
            {
                IsHiddenAddCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateSupplierList")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeleteSupplierList")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            };
            // MouseDoubleClickModifyCommand and UpdateCommand both run Update, so double-clicking
            // a row behaves like the modify button.
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);
            // The string parameter is the type Query switches on: "1" loads from the first window
            // and "2" appends the next window.
            this.QueryCommand = new DelegateCommand<string>(Query);
            this.AddCommand = new DelegateCommand(Add);
            this.UpdateCommand = new DelegateCommand(Update);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.ClientCommand = new DelegateCommand(Client);
            this.ImportCommand = new DelegateCommand(Import);
            this.DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            this.MouseDoubleClickModifyCommand = new DelegateCommand(Update);
            // Query reads neither CurrentPage nor PageSize; its row windows come from PageCount
            // and PageArgument.
            CurrentPage = 1;
        }

        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        public DelegateCommand SaveSelectedCommand { get; private set; }

        public DelegateCommand ReturnCommand { get; private set; }

        public DelegateCommand<string> QueryCommand { private set; get; }

        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand ImportCommand { get; private set; }

        public DelegateCommand DownloadTemplateCommand { get; private set; }

        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                base.RaisePropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// Size of the first window Query("1") requests; Query("2") moves the window forward by a
        /// fixed 5000 whatever this value is.
        /// </summary>
        private int _pageCount = 5000;

        /// <summary>
        ///     是否隐藏“新增”按钮
        /// </summary>
        public string IsHiddenAddCommand
        {
            set
            {
                _isHiddenAddCommand = value;
                base.RaisePropertyChanged("IsHiddenAddCommand");
            }
            get { return _isHiddenAddCommand; }
        }

        /// <summary>
        ///     是否隐藏“修改”按钮
        /// </summary>
        public string IsHiddenUpdateCommand
        {
            set
            {
                _isHiddenUpdateCommand = value;
                base.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
            get { return _isHiddenUpdateCommand; }
        }

        /// <summary>
        ///     是否隐藏“删除”按钮
        /// </summary>
        public string IsHiddenDeleteCommand
        {
            set
            {
                _isHiddenDeleteCommand = value;
                base.RaisePropertyChanged("IsHiddenDeleteCommand");
            }
            get { return _isHiddenDeleteCommand; }
        }

        /// <summary>
        /// Hold VisibilityModel values as strings; all three start as COLLAPSED in the constructor
        /// and only a matching permission turns one to VISIBLE.
        /// </summary>
        private string _isHiddenAddCommand, _isHiddenUpdateCommand, _isHiddenDeleteCommand;

        /// <summary>
        ///     是否正在加载
        /// </summary>
        public bool IsLoading
        {
            // Set true inside the DoWork handlers of Query and Import and cleared on completion;
            // Import's success path leaves the clearing to the Query it starts.
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                base.RaisePropertyChanged("IsLoading");
            }
        }

        private bool _isLoading;

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                base.RaisePropertyChanged("ClientId");
            }
        }

        private int? _clientId;

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                base.RaisePropertyChanged("ClientName");
            }
        }

        private string _clientName;

        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                base.RaisePropertyChanged("WaybillNumber");
            }
        }

        private string _waybillNumber;

        public string TransportNumber
        {
            get { return _transportNumber; }
            set
            {
                _transportNumber = value;
                base.RaisePropertyChanged("TransportNumber");
            }
        }

        private string _transportNumber;

        public string BoxNum
        {
            get { return _boxNum; }
            set
            {
                _boxNum = value;
                base.RaisePropertyChanged("BoxNum");
            }
        }

        private string _boxNum;

        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                base.RaisePropertyChanged("Status");
            }
        }

        private int? _status;

        /// <summary>
        ///     开始日期
        /// </summary>
        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                base.RaisePropertyChanged("BeginDate");
            }
        }

        private DateTime? _beginDate;

        /// <summary>
        ///     结束日期
        /// </summary>
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                base.RaisePropertyChanged("EndDate");
            }
        }

        private DateTime? _endDate;

        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // A non-empty snapshot switches Visible on by writing the field and raising
                // Visible itself; a null or empty snapshot leaves Visible as it was, and only
                // Return sets it back to "Collapsed".
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    base.RaisePropertyChanged("Visible");
                }
                base.RaisePropertyChanged("SaveData");
            }
        }

        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                base.RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Holds a WPF visibility name; SaveData and Return switch it between "Visible" and
        /// "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";

        private DataTable _saveData;

        /// <summary>
        ///     dataGrid绑定的数据
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                // Only assigning a new table passes through here; RemoveSelectedItem and Query's
                // append path change rows in place without raising DataTable.
                _dataTable = value;
                base.RaisePropertyChanged("DataTable");
            }
        }

        private DataTable _dataTable;

        /// <summary>
        ///     单个Row
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                // Current grid row; Update reads its ORDER_ID column to choose the order to edit.
                base.RaisePropertyChanged("Row");
            }
        }

        private DataRowView _row;

        ///<summary>
        /// 分页大小
        /// </summary>
        public int PageSize
        {
            get { return this._pageSize; }
            set
            {
                if (this._pageSize != value)
                {
                    this._pageSize = value;
                    base.RaisePropertyChanged("PageSize");
                }
            }
        }

        private int _pageSize;

        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentPage
        {
            get { return this._currentPage; }
            set
            {
                if (this._currentPage != value)
                {
                    this._currentPage = value;
                    base.RaisePropertyChanged("CurrentPage");
                }
            }
        }

        private int _currentPage;

        /// <summary>
        /// 总页码
        /// </summary>
        public int TotalPage
        {
            get { return this._totalPage; }
            set
            {
                if (this._totalPage != value)
                {
                    this._totalPage = value;
                    base.RaisePropertyChanged("TotalPage");
                }
            }
        }

        private int _totalPage;

        public decimal? TotalWeight
        {
            get { return this._totalWeight; }
            set
            {
                if (this._totalWeight != value)
                {
                    this._totalWeight = value;
                    base.RaisePropertyChanged("TotalWeight");
                }
            }
        }

        public decimal? TotalFee
        {
            get { return this._totalFee; }
            set
            {
                if (this._totalFee != value)
                {
                    this._totalFee = value;
                    base.RaisePropertyChanged("TotalFee");
                }
            }
        }

        /// <summary>
        /// Both are sums taken with DataTable.Compute over every row currently held, selected or
        /// not.
        /// </summary>
        private decimal? _totalWeight, _totalFee;

        /// <summary>
        /// 记录总数
        /// </summary>
        public int TotalCount
        {
            get { return this._totalCount; }
            set
            {
                if (this._totalCount != value)
                {
                    this._totalCount = value;
                    base.RaisePropertyChanged("TotalCount");
                }
            }
        }

        private int _totalCount;

        /// <summary>
        /// Opens the client picker modally; only an OK result copies its id and name, and
        /// ClientName then feeds Query's name filter.
        /// </summary>
        public void Client()
        {
            try
            {
                var page = new ClientSelectWindow();
                if (page.ShowDialog() == true)
                {
                    ClientId = Converter.Convert<int?>(page.ClientId);
                    ClientName = page.ClientName;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Drops checked rows from the local table only; nothing is sent to the server.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // ToList collects the checked rows first, because removing from Rows while
                // enumerating it would break the enumeration. bool.Parse needs IsSelected to read
                // True or False, otherwise the FormatException ends in the catch.
                foreach (var i in DataTable.AsEnumerable().Where(i => (bool.Parse(i["IsSelected"].ToString()))).ToList())
                {
                    DataTable.Rows.Remove(i);
                }
                TotalCount = DataTable.Rows.Count;
                // The filter "true" makes Compute include every row; for rows with total_amount 10
                // and 15, TotalFee becomes 25.
                TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(orderweight)", "true").ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Inverse of RemoveSelectedItem: the grid ends up holding only the checked rows.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                var dataTable = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable data = new DataTable();
                // Clone copies columns and constraints but no rows, so the checked rows are
                // re-added by value through ItemArray and the old table is left untouched.
                data = DataTable.Clone();
                foreach (var dr in dataTable)
                {
                    data.Rows.Add(dr.ItemArray);
                }

                // Assigning the new table raises DataTable so the grid rebinds; the totals then
                // cover the kept rows only.
                DataTable = data;
                TotalCount = DataTable.Rows.Count;
                TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(orderweight)", "true").ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies checked rows into SaveData the same way KeepSelectedItem builds its table, but
        /// leaves the grid as it is; Return later swaps this snapshot in.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataTable == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                var dataTable = DataTable.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable data = new DataTable();
                data = DataTable.Clone();
                foreach (var dr in dataTable)
                {
                    data.Rows.Add(dr.ItemArray);
                }
                // Each call replaces the previous snapshot, and a non-empty one makes Visible
                // show.
                SaveData = data;

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Puts the SaveData snapshot into the grid and collapses Visible again.
        /// </summary>
        public void Return()
        {
            try
            {
                // DataTable and SaveData now refer to the same table object, so later in-place
                // removals from the grid also change the snapshot. With no snapshot taken yet,
                // DataTable becomes null and reading Rows throws into the catch.
                DataTable = SaveData;
                Visible = "Collapsed";
                TotalCount = DataTable.Rows.Count;
                TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(orderweight)", "true").ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///     根据type参数查询记录
        /// </summary>
        private void Query(string type)
        {
            try
            {
                // Each "?" appended to condition must sit at the same position as its value in
                // parameters, so a new filter has to add both, in the same order as the others.
                var parameters = new List<object>();
                var condition = "";
                #region WHERE

                // Users with Q_Order see only clients whose manager_name equals the Name stored in
                // the application properties; if Name is missing, ToString throws and the catch
                // shows the message.
                if (UserPermition.HasPermition("Q_Order"))
                {
                    parameters.Add(System.Windows.Application.Current.Properties["Name"].ToString());
                    condition += " and ( c.manager_name = ? )";
                }

                // The TELREBEX check wins over the overseas-warehouse check. A user with both rights
                // sees only channel type 1.
                if (UserPermition.HasPermition("Q_TELREBEX"))
                {
                    condition += " and ( PC.TYPE = 1 )";
                }
                else if (UserPermition.HasPermition("Q_Overseas_warehouse"))
                {
                    condition += " and ( PC.TYPE != 1 )";
                }

                // Text filters are case-insensitive substring matches: upper on both sides and '%'
                // joined around the bound value in SQL, so "ab" matches "XABY" while the input
                // stays a bind parameter.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add($"{ClientName}");
                    condition += " and upper(c.name) like upper('%' ||  ? || '%') ";
                }

                if (!string.IsNullOrEmpty(WaybillNumber))
                {
                    parameters.Add($"{WaybillNumber}");
                    condition += " AND upper(o.waybill_num) like upper('%' || ? || '%') ";
                }

                if (!string.IsNullOrEmpty(TransportNumber))
                {
                    parameters.Add($"{TransportNumber}");
                    condition += " and upper(o.tracking_num) like upper('%' || ? || '%') ";
                }

                if (!string.IsNullOrEmpty(BoxNum))
                {
                    parameters.Add($"{BoxNum}");
                    condition += " and upper(pl.packing_no) like upper('%' || ? || '%')  ";
                }
                if (BeginDate != null)
                {
                    // Dates travel as invariant-culture strings parsed back by to_date with the
                    // matching mask; trunc strips the time of day from create_date, so a bound
                    // with no time part compares by calendar day.
                    string begin = BeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add($"{begin}");
                    condition += " and trunc(pl.create_date) >= to_date(?,'yyyy-mm-dd hh24:mi:ss')  ";
                }
                if (EndDate != null)
                {
                    string end = EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add($"{end}");
                    condition += " and trunc(pl.create_date) <= to_date(?,'yyyy-mm-dd hh24:mi:ss') ";
                }

                #endregion WHERE
                // "1" restarts the window at RowsStart 5000 (PageCount) and RowsEnd 0. "2" moves
                // it on: after a first query RowsEnd becomes 5000 and RowsStart 10000, then 10000
                // and 15000. Any other type reuses the window already stored in PageArgument.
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
                // Left joins keep packing rows with no matching order, channel or client, but a
                // filter on o, PC or c drops them because comparisons with null are not true;
                // PC.TYPE != 1 excludes rows without a channel. nvl reports a null status as 1,
                // and rows come highest id first.
                string strSql = $@" select pl.id,
                                                   pl.order_id,
                                                   pl.packing_no,
                                                   pl.weight,
                                                   pl.length,
                                                   pl.width,
                                                   pl.height,
                                                   o.waybill_num,
                                                   o.total_amount,
                                                   o.weight orderweight,
                                                   o.tracking_num,
                                                   c.name as client_name,
                                                   o.client_id,
                                                   pl.create_user,
                                                   pl.create_date,
                                                   pl.modify_user,
                                                   pl.modify_date,
                                                   nvl(pl.status, 1) as status
                                              from t_real_packing_list pl
                                              left join t_order o
                                                on o.id = pl.order_id
                                                LEFT JOIN T_PRODUCT_CHANNEL PC 
                                            ON PC.CODE=O.EXPRESS_MODEL_CODE
                                              left join t_client c
                                                on c.id = o.client_id
                                             where 1 = 1  {condition}  order by pl.id desc";

                // ConvertSql receives the statement with the window bounds; an empty result skips
                // the query and leaves the grid unchanged.
                var QuerySql = SqlUtils.ConvertSql(strSql, PageArgument.RowsStart, PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // A fresh load clears the old rows before the worker starts, so the grid
                        // is empty while the query runs.
                        DataTable?.Clear();
                    }
                    // The database call runs off the UI thread; BackgroundWorker raises
                    // RunWorkerCompleted on the starting thread's synchronization context, which
                    // is where the bound table is replaced or extended.
                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The parameter list was fully built before the worker started, so
                            // editing the filter fields during the query does not change it.
                            DataTable data = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = data;
                        }
                        catch (Exception ex)
                        {
                            // A failed query leaves e.Result null, so the completion handler skips
                            // the table and only clears IsLoading.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        var dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {
                            // A first-window load, or any load while no table exists yet, takes
                            // the result as the new table; "2" appends rows by value so earlier
                            // windows stay loaded.
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = dataTable;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in dataTable.Rows)
                                {
                                    DataTable.Rows.Add(dr.ItemArray);
                                }
                            }
                            // Totals cover every loaded window, not only the latest batch.
                            TotalCount = DataTable.Rows.Count;
                            TotalFee = Converter.Convert<decimal?>(DataTable.Compute("sum(total_amount)", "true").ToString());
                            TotalWeight = Converter.Convert<decimal?>(DataTable.Compute("sum(orderweight)", "true").ToString());
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens SupplierListAddWindow for the order of the current row and reloads from the first
        /// window when the dialog returns OK.
        /// </summary>
        public void Update()
        {
            long? idVal = null;
            if (Row != null)
            {
                var orderId = Converter.Convert<int?>(Row["ORDER_ID"]);
                // The id is read as int? and widened to long? for the window's view model; a null
                // id passes null, the same value Add sends.
                idVal = orderId == null ? (long?)null : (long)orderId;
                var page = new SupplierListAddWindow();
                ((SupplierListAddWindowViewModel)page.DataContext).OrderId = idVal;
                if (page.ShowDialog() == true)
                {
                    Query("1");
                }
            }
            else
            {
                // Shown when no row is current.
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Opens the same window as Update but with OrderId null, and reloads from the first window
        /// on OK.
        /// </summary>
        private void Add()
        {
            try
            {
                var page = new SupplierListAddWindow();
                ((SupplierListAddWindowViewModel)page.DataContext).OrderId = null;
                if (page.ShowDialog() == true)
                {
                    Query("1");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public void Delete()
        {
            try
            {
                // Collects the ID column (pl.id) of every checked row; with no table loaded the
                // access fails and the catch shows the message.
                var list = DataTable.AsEnumerable()
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString()).ToList();
                if (list.Count > 0)
                {
                    // Nothing is sent unless the user confirms with OK.
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"),
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var ids = new List<long>();
                        foreach (var pid in list)
                        {
                            ids.Add(long.Parse(pid.ToString()));
                        }

                        // The ids are sent as a JSON array such as [101,102] in one request.
                        var stringIds = JsonConvert.SerializeObject(ids);
                        var res = DataRequest.Post<int?>("/pickup/batchDel", stringIds,300000);
                        // Only Status "success" counts; any other status shows the failure text
                        // followed by the server's message and the grid is not reloaded.
                        if (res.Status == "success")
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            Query("1");
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + res.Message);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Import()
        {
            // The filter text comes from the same resource key DownloadTemplate uses, so the
            // template it saves can be picked here.
            Microsoft.Win32.OpenFileDialog file = new Microsoft.Win32.OpenFileDialog
            {
                Filter = Language.Get("Lang.characters.3")
            };

            if (file.ShowDialog() == true)
            {
                // Maps each localized header to the key the loop reads; the loop reads cells only
                // by these keys, so the map and the row reads have to stay in step.
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                keyValuePairs.Add(Language.Get("Lang.WaybillNumber/TransportNumber"), "waybillNum");
                keyValuePairs.Add(Language.Get("Lang.BoxNum"), "BoxNum");
                keyValuePairs.Add(Language.Get("Lang.Weight2"), "Weight");
                keyValuePairs.Add(Language.Get("Lang.Length"), "Length");
                keyValuePairs.Add(Language.Get("Lang.Width"), "Width");
                keyValuePairs.Add(Language.Get("Lang.Height"), "Height");

                try
                {
                    DataTable excelTable = ExcelHelper.ExcelToTable(file.FileName, keyValuePairs, "");
                    var requestObject = new List<Dictionary<string, object>>();

                    // Rows are all validated before anything is sent; the first bad row shows a
                    // message and returns, so the whole file is rejected and nothing reaches the
                    // server.
                    for (int i = 0; i < excelTable.Rows.Count; i++)
                    {
                        var row = excelTable.Rows[i];
                        // The cell is trimmed and upper-cased, then matched against both
                        // waybill_num and tracking_num, so either number identifies the order.
                        string waybillNum = Converter.Convert<string>(row["waybillNum"] ?? "").Trim().ToUpper();
                        if (string.IsNullOrEmpty(waybillNum))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", Language.Get("Lang.waybillNum")));
                            return;
                        }
                        var strSql = @"
                                            select
                                                t.id as order_id
                                                from t_order t
                                                where  1=1 and (t.waybill_num = ? or t.tracking_num = ?)";

                        // Runs one lookup per sheet row on the calling thread, before the worker
                        // starts.
                        var ret = DataRequest.QueryDictionary(strSql, new object[] { waybillNum, waybillNum }, true);
                        if (ret == null || ret.Count == 0)
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.NoExist", waybillNum));
                            return;
                        }

                        long? orderId = Converter.Convert<long?>(ret["ORDER_ID"]);
                        if (orderId == null)
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.NoExist", waybillNum));
                            return;
                        }

                        string packingNo = Converter.Convert<string>(row["BoxNum"] ?? "");
                        decimal? weight = Converter.Convert<decimal?>(row["Weight"] ?? 0);
                        decimal? length = Converter.Convert<decimal?>(row["Length"] ?? 0);
                        decimal? width = Converter.Convert<decimal?>(row["Width"] ?? 0);
                        decimal? height = Converter.Convert<decimal?>(row["Height"] ?? 0);

                        if (string.IsNullOrEmpty(packingNo))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.Required", Language.Get("Lang.BoxNum")));
                            return;
                        }
                        // REGEX_NUM tests the value's string form: 12.5 passes, while -3 is
                        // refused by both the pattern and the < 0 test; a null value skips the
                        // check.
                        if (weight != null && (!REGEX_NUM.IsMatch(weight.ToString()) || weight < 0))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Weight")));
                            return;
                        }
                        if (length != null && (!REGEX_NUM.IsMatch(length.ToString()) || length < 0))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Length")));
                            return;
                        }
                        if (width != null && (!REGEX_NUM.IsMatch(width.ToString()) || width < 0))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Width")));
                            return;
                        }
                        if (height != null && (!REGEX_NUM.IsMatch(height.ToString()) || height < 0))
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", Language.Get("Lang.Height")));
                            return;
                        }

                        // Keys are the JSON field names the server receives, one dictionary per
                        // sheet row.
                        var dic = new Dictionary<string, object>();
                        dic["orderId"] = orderId;
                        dic["packingNo"] = packingNo;
                        dic["weight"] = weight;
                        dic["length"] = length;
                        dic["width"] = width;
                        dic["height"] = height;
                        requestObject.Add(dic);
                    }

                    // An empty sheet ends here without a message.
                    if (requestObject.Count == 0)
                    {
                        return;
                    }

                    // Rows sharing an order id form one group, and each group becomes one POST;
                    // five rows over two orders make two requests. GroupBy is deferred until the
                    // worker enumerates it.
                    var map = requestObject.GroupBy(a => Converter.Convert<long?>(a["orderId"] == null ? 0 : a["orderId"]));

                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // sc counts groups whose POST returned success; a failed group is
                            // skipped and the loop goes on with the next.
                            int? sc = 0;
                            foreach (var d in map)
                            {
                                var l = new List<Dictionary<string, object>>();
                                foreach (var a in d)
                                {
                                    l.Add(a);
                                }
                                var json = JsonConvert.SerializeObject(l);

                                var res = DataRequest.Post<int?>("/order/supplierList/update", json,300000);
                                if (res.Status == "success")
                                {
                                    sc = sc == null ? null : sc + 1;
                                }
                            }
                            e.Result = sc ;
                        }
                        catch (Exception ex)
                        {
                            // An exception stops the remaining groups and leaves e.Result unset,
                            // which the completion handler treats as failure.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        var c = (int?)e.Result;
                        // For int?, null > 0 is false, so an exception counts as failure; any
                        // count above zero reports success even if other groups failed, so 2 of 3
                        // orders saved still shows SaveSuccess.
                        if (c > 0)
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                            // IsLoading stays true here until the reload started by Query("1")
                            // completes.
                            Query("1");
                        }
                        else
                        {
                            IsLoading = false;
                            System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed"));
                        }
                    };
                    worker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }
        /// <summary>
        /// Shared pattern for non-negative decimals written with a dot: one or more digits,
        /// optionally followed by a dot and more digits.
        /// </summary>
        private static Regex REGEX_NUM = new Regex(@"^\d+(\.\d+)?$");
        /// <summary>
        /// Copies the import template from the ExcelTemplate folder under the application's base
        /// directory to a path the user picks, then offers to open it.
        /// </summary>
        public void DownloadTemplate()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = Language.Get("Lang.characters.3"),
                    RestoreDirectory = true,
                    FileName = Language.Get("Lang.Template.4"),
                };

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // File.Copy without the overwrite flag throws when the target exists, so the
                    // file the user chose to replace is deleted first.
                    if (File.Exists(sfd.FileName))
                    {
                        File.Delete(sfd.FileName);
                    }
                    // The source file name is the same localized name offered as the default, so a
                    // template file has to exist under that name for each language.
                    File.Copy($"{ AppDomain.CurrentDomain.BaseDirectory }\\ExcelTemplate\\{ Language.Get("Lang.Template.4")}", sfd.FileName);
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Passes the saved path to Process.Start so the system opens it with the
                        // program associated with its type.
                        Process.Start(sfd.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template, shows the Excel error text followed
                // by the exception message.
                System.Windows.MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
            }
        }
    }
}
