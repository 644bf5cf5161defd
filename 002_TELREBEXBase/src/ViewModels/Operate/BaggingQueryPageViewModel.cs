/*
 * Backs a bagging (package) search page. Filter properties and the user's permissions build one
 * shared SQL WHERE fragment and an ordered list of positional parameters in Query. Query uses them
 * first for a count and weight total, then for an Oracle ROWNUM page of packages loaded on a
 * BackgroundWorker. When that load finishes, the first row's SKU details are loaded into a second
 * table, and clicking a row reloads them. The paging commands adjust CurrentPage before re-running
 * Query. Delete posts the checked package IDs to the server and refreshes, and Export hands the
 * current page's table to an export window.
 */
using Common;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModels.Operate
{
    /// <summary>
    /// Paging state (CurrentPage, PageSize, TotalPage) is shared by the paging actions and Query.
    /// Every page change goes through Query, which also clamps CurrentPage against the freshly
    /// computed TotalPage.
    /// </summary>
    class BaggingQueryPageViewModel : NotificationObject
    {
        private string _selectionFormat;
        private decimal? _totalWeight;
        private decimal? _totalFee;

        #region Commands
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand PrintLabelCommand { get; private set; }
        public DelegateCommand PackageItemClickCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }
        #endregion

        #region CurrentPage
        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }
        #endregion


        /// <summary>
        /// Default rows per page. Query divides by this value, so a PageSize of 0 makes Query fail
        /// inside its try block and show the error message instead of loading.
        /// </summary>
        private int _pageSize = 5000;
        private int _currentPage;
        private int _totalPage;
        private int _totalCount;

        /// <summary>
        /// 是否隐藏删除按钮
        /// </summary>
        private string _isHiddenDeleteCommand;
        /// <summary>
        /// 是否隐藏导出按钮
        /// </summary>
        private string _isHiddenExportCommand;
        private bool _isLoading;

        /// <summary>
        /// Both buttons start collapsed and are made visible only if the matching permission check
        /// passes. Paging starts at page 1, so the first Query fetches the newest rows.
        /// </summary>
        public BaggingQueryPageViewModel()
        {
            IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.COLLAPSED;

            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.DeletePackage")))
            {
                IsHiddenDeleteCommand = VisibilityModel.VISIBLE;
            }

            // The export button's visibility depends on the query-package permission, not on a
            // separate export permission.
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.QueryPackage")))
            {
                IsHiddenExportCommand = VisibilityModel.VISIBLE;
            }

            this.PackageDataTable = new DataTable();
            this.ClientCommand = new DelegateCommand(Client);
            this.QueryCommand = new DelegateCommand(Query);
            this.PackageItemClickCommand = new DelegateCommand(PackageItemClick);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.ExportCommand = new DelegateCommand(Export);
            this.MouseDoubleClickModifyCommand = new DelegateCommand(PackageItemClick);

            this.FirstPageCommand = new DelegateCommand(FirstPageAction);
            this.PreviousPageCommand = new DelegateCommand(PreviousPageAction);
            this.NextPageCommand = new DelegateCommand(NextPageAction);
            this.LastPageCommand = new DelegateCommand(LastPageAction);
            this.SelectPageSizeCommand = new DelegateCommand(SelectPageSizeAction);

            this._currentPage = 1;

        }

        /// <summary>
        /// 判断条件综合
        /// </summary>
        public string SelectionFormat
        {
            get { return this._selectionFormat; }
            set
            {
                this._selectionFormat = value;
                this.RaisePropertyChanged(() => this.SelectionFormat);
            }
        }

        /// <summary>
        /// Filled by Query from the SUM of package weights over every row that matches the filter,
        /// not just the rows on the current page; 0 when nothing matches.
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
                    RaisePropertyChanged(() => this.TotalWeight);
                }
            }
        }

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
                    RaisePropertyChanged(() => this.TotalFee);
                }
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (this._pageSize != value)
                {
                    this._pageSize = value;
                    this.RaisePropertyChanged(() => this.PageSize);
                }
            }
        }

        /// <summary>
        /// 1-based page number. The paging actions and Query keep it between 1 and TotalPage once a
        /// query has run.
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (this._currentPage != value)
                {
                    this._currentPage = value;
                    this.RaisePropertyChanged(() => this.CurrentPage);
                }
            }
        }
        /// <summary>
        /// Stays 0 until the first Query; NextPageAction and LastPageAction treat 0 as "not yet
        /// known".
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (this._totalPage != value)
                {
                    this._totalPage = value;
                    this.RaisePropertyChanged(() => this.TotalPage);
                }
            }
        }
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (this._totalCount != value)
                {
                    this._totalCount = value;
                    this.RaisePropertyChanged(() => this.TotalCount);
                }
            }
        }

        /// <summary>
        /// 是否隐藏删除按钮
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
                RaisePropertyChanged(() => this.IsHiddenDeleteCommand);
            }
        }

        /// <summary>
        ///  是否隐藏导出按钮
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
                RaisePropertyChanged(() => this.IsHiddenExportCommand);
            }
        }

        /// <summary>
        ///  是否查询中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => this.IsLoading);
            }
        }

        #region FilterCondition
        /// <summary>
        /// 包裹单ID
        /// </summary>
        private long? _packageId;
        /// <summary>
        /// Set to the first row's ID after each load, to a clicked row's ID in PackageItemClick,
        /// and to 0 when a load returns no rows. QuerySkuItem uses it to load detail rows.
        /// </summary>
        public long? PackageId
        {
            get { return _packageId; }
            set
            {
                _packageId = value;
                this.RaisePropertyChanged(() => PackageId);
            }
        }
        /// <summary>
        /// 订单客户ID
        /// </summary>
        private int? _clientId;
        /// <summary>
        /// Set from the client dialog together with ClientName, but Query filters on the ClientName
        /// text, not on this id.
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged(() => ClientId);
            }
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged(() => ClientName);
            }
        }

        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNumber;
        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged(() => WaybillNumber);
            }
        }

        /// <summary>
        /// 箱号、多个则逗号分隔
        /// </summary>
        private string _boxNum;
        /// <summary>
        /// Query passes the whole text as one substring match against p.boxes; it does not split it
        /// on commas.
        /// </summary>
        public string BoxNum
        {
            get { return _boxNum; }
            set
            {
                _boxNum = value;
                this.RaisePropertyChanged(() => BoxNum);
            }
        }

        /// <summary>
        /// 袋号
        /// </summary>
        private string _bagNumber;
        public string BagNumber
        {
            get { return _bagNumber; }
            set
            {
                _bagNumber = value;
                this.RaisePropertyChanged(() => BagNumber);
            }
        }

        /// <summary>
        /// 装袋时间开始
        /// </summary>
        private DateTime? _beginDateOfBagging;
        public DateTime? BeginDateOfBagging
        {
            get { return _beginDateOfBagging; }
            set
            {
                _beginDateOfBagging = value;
                this.RaisePropertyChanged(() => BeginDateOfBagging);
            }
        }
        /// <summary>
        /// 装袋时间结束
        /// </summary>
        private DateTime? _endDateOfBagging;
        public DateTime? EndDateOfBagging
        {
            get { return _endDateOfBagging; }
            set
            {
                _endDateOfBagging = value;
                this.RaisePropertyChanged(() => EndDateOfBagging);
            }
        }
        #endregion

        /// <summary>
        /// 包裹单列表数据
        /// </summary>
        private DataTable _packageDataTable;
        /// <summary>
        /// Set to null while a load runs and replaced by the worker's result. Delete and Export
        /// read the currently loaded page from it.
        /// </summary>
        public DataTable PackageDataTable
        {
            get { return this._packageDataTable; }
            set
            {
                this._packageDataTable = value;
                this.RaisePropertyChanged(() => this.PackageDataTable);
            }
        }

        /// <summary>
        /// 选中的包裹单行数据
        /// </summary>
        private DataRowView _packageRow;
        /// <summary>
        /// Row selected in the package grid; PackageItemClick reads its ID column.
        /// </summary>
        public DataRowView PackageRow
        {
            get
            {
                return this._packageRow;
            }
            set
            {
                this._packageRow = value;
                this.RaisePropertyChanged(() => this.PackageRow);
            }
        }

        /// <summary>
        /// 包裹详情（SKU列表）
        /// </summary>
        private DataTable _packageDetailDataTable;
        public DataTable PackageDetailDataTable
        {
            get { return this._packageDetailDataTable; }
            set
            {
                this._packageDetailDataTable = value;
                this.RaisePropertyChanged(() => this.PackageDetailDataTable);
            }
        }

        /// <summary>
        /// 选中的包裹详情单行数据
        /// </summary>
        private DataRowView _packageDetailRow;
        public DataRowView PackageDetailRow
        {
            get
            {
                return this._packageDetailRow;
            }
            set
            {
                this._packageDetailRow = value;
                this.RaisePropertyChanged(() => this.PackageDetailRow);
            }
        }

        #region CurrentPage
        /// <summary>
        /// 跳转到第一页Action
        /// </summary>
        private void FirstPageAction()
        {
            this.CurrentPage = 1;
            this.Query();
        }

        /// <summary>
        /// 上一页Action
        /// </summary>
        private void PreviousPageAction()
        {
            // Going back from page 1 would give 0, so it is put back to 1 before querying.
            this.CurrentPage -= 1;
            if (this.CurrentPage == 0) this.CurrentPage = 1;
            this.Query();
        }

        /// <summary>
        /// 下一页Action
        /// </summary>
        private void NextPageAction()
        {
            // Before the first query TotalPage is 0, so this can step past the real last page.
            // Query then pulls CurrentPage back down once it knows TotalPage.
            this.CurrentPage += 1;
            if (this.TotalPage > 0 && this.CurrentPage > this.TotalPage) this.CurrentPage = this.TotalPage;
            this.Query();
        }

        /// <summary>
        /// 跳转到最后一页Action
        /// </summary>
        private void LastPageAction()
        {
            // Does nothing until a query has set TotalPage.
            if (this.TotalPage > 0)
            {
                this.CurrentPage = this.TotalPage;
                this.Query();
            }
        }

        /// <summary>
        /// 每页显示多少条记录改变Action
        /// </summary>
        private void SelectPageSizeAction()
        {
            // A new page size changes which rows each page holds, so paging restarts at page 1.
            this.FirstPageAction();
        }
        #endregion

        /// <summary>
        ///客户查询
        /// </summary>
        public void Client()
        {
            try
            {
                // The client picker is modal. Its ClientId and ClientName are copied only when it
                // closes with a true DialogResult; cancel or close leaves the current filter as it
                // is.
                ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
                bool? abool = clientSelectWindow.ShowDialog();
                if (true.Equals(abool))
                {
                    this.ClientId = Converter.Convert<int?>(clientSelectWindow.ClientId);
                    this.ClientName = clientSelectWindow.ClientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 包裹查询
        /// </summary>
        public void Query()
        {
            // The old SKU detail table is cleared at once, so stale details are not shown while
            // the new page loads.
            PackageDetailDataTable = new DataTable();
            try
            {
                // Each "?" placeholder added to where below has its value appended here in the
                // same order. The count query and the page query share this list, so the order of
                // the if-blocks decides which value binds to which placeholder.
                List<object> parameters = new List<object>();
                var where = "";

                // With this permission the query shows only clients whose manager_name equals the
                // logged-in user's Name, read from Application.Current.Properties.
                if (UserPermition.HasPermition("Q_Order"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    where += " and ( c.manager_name = ? )";
                }
                // Q_TELREBEX wins over Q_Overseas_warehouse when both are granted; channel type 1 is
                // shown only to the first, everything else only to the second.
                if (UserPermition.HasPermition("Q_TELREBEX"))
                {
                    where += " and ( PC.TYPE = 1 )";
                }
                else if (UserPermition.HasPermition("Q_Overseas_warehouse"))
                {
                        where += " and ( PC.TYPE != 1 )";
                }
                
                // Text filters are applied only when non-empty. Each one becomes a substring LIKE
                // built from the bound value by Oracle's || concatenation, so a value such as
                // "AB1" matches "XAB12".
                if (!string.IsNullOrEmpty(this.ClientName))
                {
                    parameters.Add(this.ClientName);
                    where += " and c.name like '%' || ? ||'%' ";
                }
                if (!string.IsNullOrEmpty(this.WaybillNumber))
                {
                    parameters.Add(this.WaybillNumber);
                    where += " and o.waybill_num like '%' || ? ||'%' ";
                }

                if (!string.IsNullOrEmpty(this.BoxNum))
                {
                    parameters.Add(this.BoxNum);
                    where += " and p.boxes like '%' || ? ||'%' ";
                }

                if (!string.IsNullOrEmpty(this.BagNumber))
                {
                    parameters.Add(this.BagNumber);
                    where += " and p.package_no like '%' || ? ||'%' ";
                }

                // Only p.create_date is truncated to midnight; the bound value keeps its time of
                // day. A begin bound later than midnight therefore leaves out packages created on
                // that same day, and an end bound later than midnight still includes its day.
                if (this.BeginDateOfBagging.HasValue)
                {
                    // The date goes in as culture-invariant text laid out like the SQL's fixed
                    // yyyy-MM-dd HH24:MI:SS mask; both
                    // formats have to agree for the filter to bind.
                    string strBegingTime = this.BeginDateOfBagging.Value.ToString("yyyy-MM-dd  HH:mm:ss", CultureInfo.InvariantCulture);
                    parameters.Add(strBegingTime);
                    where += "  and trunc(p.create_date)>=to_date(?,'yyyy-MM-dd  HH24:MI:SS')  ";
                }
                if (this.EndDateOfBagging.HasValue)
                {
                    string strEnd_Time = this.EndDateOfBagging.Value.ToString("yyyy-MM-dd  HH:mm:ss", CultureInfo.InvariantCulture);
                    parameters.Add(strEnd_Time);
                    where += "AND trunc(p.create_date) <= to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }

                // The count query uses the same joins as the page query, so every alias the where
                // fragment can mention (p, o, c, pc) exists in both.
                string countSql = string.Format(@"
                               select count(*) as total_Count ,sum(p.weight) as total_weight  from t_package p
                                                left join t_order o on o.id = p.order_id
                                                left join t_client c on c.id = o.client_id
                                                left join t_product_channel pc on pc.code=o.express_model_code
                                                where 1=1 {0}
                         ", where);
                // With no matching rows, count(*) gives 0 and sum(p.weight) gives NULL. The null
                // checks below turn a NULL into "0" before conversion.
                Dictionary<string, object> dic = DataRequest.QueryDictionary(countSql, parameters.ToArray());

                this.TotalCount = Converter.Convert<int>(dic["TOTAL_COUNT"] == null ? "0" : dic["TOTAL_COUNT"]);
                this.TotalWeight = Converter.Convert<decimal?>(dic["TOTAL_WEIGHT"] == null ? "0" : dic["TOTAL_WEIGHT"]);
                // Integer division plus one: 12000 rows at 5000 per page gives 12000/5000 + 1 = 3
                // pages, and 0 rows still gives 1, so TotalPage is at least 1 after a count.
                this.TotalPage = TotalCount / PageSize + 1;
                // Covers a page number left too high by NextPageAction or by a filter that now
                // matches fewer rows.
                if (this.CurrentPage > this.TotalPage) this.CurrentPage = this.TotalPage;


                // Oracle ROWNUM paging. The inner query sorts by P.ID DESC, the middle one keeps
                // rows up to PageSize*CurrentPage, and the outer one drops the first
                // PageSize*(CurrentPage-1). With 5000 per page, page 2 is rows 5001-10000. VOLUME
                // is built as text "L*W*H" with missing sizes shown as 0, and SKU_SEND_QTY_LIST
                // joins each detail row's "SKU=qty" into one value.
                string sql = string.Format(@"SELECT * FROM(SELECT AA.*,ROWNUM AS RN   FROM (SELECT
                                                P.ID,
                                                P.ORDER_ID,
                                                P.PACKAGE_NO,
                                                P.BOXES,
                                                P.WEIGHT,
                                                P.LENGTH,
                                                P.WIDTH,
                                                P.HEIGHT,
                                                NVL(P.LENGTH,0) || '*' || NVL(P.WIDTH,0) || '*' || NVL(P.HEIGHT,0) AS VOLUME,
                                                P.STATUS,
                                                P.MEMO,
                                                P.CREATE_USER,
                                                 TO_CHAR(P.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,
                                                P.MODIFY_USER,
                                                P.MODIFY_DATE,
                                                O.WAYBILL_NUM,
                                                C.ID AS CLIENT_ID,
                                                C.NAME AS CLIENT_NAME,
                                                (SELECT WMSYS.WM_CONCAT(PD.SKU || '=' || NVL(PD.SEND_QTY, 0)) FROM T_PACKAGE_DETAIL PD WHERE PD.PACKAGE_ID= P.ID) AS SKU_SEND_QTY_LIST
                                                FROM T_PACKAGE P
                                                LEFT JOIN T_ORDER O ON O.ID = P.ORDER_ID
                                                LEFT JOIN T_PRODUCT_CHANNEL PC ON PC.CODE=O.EXPRESS_MODEL_CODE
                                                LEFT JOIN T_CLIENT C ON C.ID = O.CLIENT_ID
                                                WHERE 1=1 {0}  ORDER BY P.ID DESC)
                                                AA WHERE ROWNUM<=({1}*{2})) WHERE RN >{3}*({4}-1)
                                                ", where, this.PageSize, this.CurrentPage, this.PageSize, this.CurrentPage);

                if (!string.IsNullOrEmpty(sql))
                {
                    // The page query runs off the UI thread, and RunWorkerCompleted applies the
                    // result. Query returns before the rows arrive, so code after Query cannot
                    // count on PackageDataTable being filled.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Clears the grid and raises IsLoading for the duration of the load.
                            this.PackageDataTable = null;
                            this.IsLoading = true;
                            // If this query throws, the error is shown and e.Result is never set.
                            // The completed handler then sees null and follows the empty-result
                            // branch.
                            DataTable dataTable = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse,true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        this.PackageDataTable = (DataTable)e.Result;
                        this.IsLoading = false;
                        // Rows come newest first, so the first row is the package with the highest
                        // ID, and its SKU details are shown by default.
                        if (this.PackageDataTable != null && this.PackageDataTable.Rows.Count > 0)
                        {
                            this.PackageId = Converter.Convert<long?>(PackageDataTable.Rows[0]["ID"]);
                            this.QuerySkuItem(this.PackageId);

                        }
                        else
                        {
                            // With no rows, details are queried for package 0.
                            this.PackageId = 0;
                            this.QuerySkuItem(this.PackageId);
                        }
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
        /// 包裹详情查询
        /// </summary>
        /// <param name="id"></param>
        private void QuerySkuItem(long? id)
        {
            // Lists the package's detail rows with a cargo name. T_CARGO is first grouped by SKU
            // with MIN(name), so a SKU listed several times yields one name. The inner join drops
            // detail rows whose SKU has no cargo entry. The id is written into the SQL text, not
            // bound as a parameter.
            string sql = string.Format(@"select
                                                pd.id as package_detail_id,
                                                pd.package_id,
                                                pd.sku,
                                                pd.send_qty,
                                                pd.receive_qty,
                                                pd.memo,
                                                pd.create_user,
                                                pd.create_date,
                                                pd.modify_user,
                                                pd.modify_date,
                                                pd.status,
												c.name
                                                from t_package_detail pd,(select c.sku,min(c.name) as name,min(c.ALIAS) as alias from T_CARGO c group by c.sku) c
                                                where pd.sku=c.sku and package_id= {0}
                                                ", id);

            // Runs on the calling thread, unlike the page load in Query.
            this.PackageDetailDataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

        }

        /// <summary>
        /// 包裹单单击事件
        /// </summary>
        public void PackageItemClick()
        {
            // Used for both single click and double click. It does nothing when no row is selected
            // or the row's ID does not convert to a value.
            if (this.PackageRow == null) return;
            this.PackageId = Converter.Convert<long?>(PackageRow.Row["ID"]);
            if (!this.PackageId.HasValue) return;

            QuerySkuItem(this.PackageId);
        }

        /// <summary>
        /// 删除包裹单
        /// </summary>
        public void Delete()
        {
            try
            {
                // Collects the IDs of rows whose IsSelected column reads "true" on the loaded page
                // only. If PackageDataTable is null, the catch below shows the exception message.
                List<string> idList = PackageDataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (idList.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> listParam = new List<object>();
                        foreach (var item in idList)
                        {
                            // IDs are turned back into numbers so the JSON body is an array of
                            // numbers, e.g. [105,98], not strings.
                            listParam.Add(long.Parse(item.ToString()));
                        }
                        var postJson = JsonConvert.SerializeObject(listParam);
                        // One request deletes all checked packages; 300000 is passed as the call's
                        // timeout argument.
                        Result<int?> result = DataRequest.Post<int?>("/package/deleteById", postJson, 300000);

                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            // Re-runs the search with the same filters and page. The page number
                            // is clamped again if the deleted rows shrank the last page.
                            this.Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                    // Leaves after the confirm dialog whether the user chose OK or Cancel, so the
                    // "please check" hint appears only when nothing was selected.
                    return;
                }
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        public void Export()
        {
            // A table with no columns means no query has produced a result yet. A result with
            // columns but zero rows still goes on to export.
            if (PackageDataTable == null || PackageDataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }

            // Header labels are paired with the column aliases produced by Query's page SQL;
            // renaming an alias there needs the same change here. Only the current page's rows are
            // exported.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>()
            {
                new ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"),
                new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"),
                new ExcelGridTextColumn(Language.Get("Lang.BagNumber"), "PACKAGE_NO"),
                new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"),
                new ExcelGridTextColumn(Language.Get("Lang.BoxNum"), "BOXES"),
                new ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"),
                new ExcelGridTextColumn(Language.Get("Lang.Length"), "LENGTH"),
                new ExcelGridTextColumn(Language.Get("Lang.Width"), "WIDTH"),
                new ExcelGridTextColumn(Language.Get("Lang.Height"), "HEIGHT"),
                new ExcelGridTextColumn(Language.Get("Lang.LWH2"), "VOLUME"),
                new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"),
                new ExcelGridTextColumn(Language.Get("Lang.SkuAndNum"), "SKU_SEND_QTY_LIST")
            };

            // The export window gets this view model's DataTable itself, plus the column list and
            // a sheet name, through its ExportViewModel. It opens non-modally, so this method
            // returns at once.
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = this.PackageDataTable;
            (exportWindow.DataContext as ExportViewModel).Columns = columns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.Bagging");
            exportWindow.Show();
        }
    }
}
