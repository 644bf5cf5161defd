/*
 * Backs a cost inquiry screen. Query turns the bound filter properties (client name, date range,
 * number list and its type, channel, destination and handler) into SQL conditions with positional
 * parameters, then fetches rows on a BackgroundWorker into DataList in blocks of 5000. Query type
 * "1" starts a fresh result and type "2" appends the next block. The selection commands work on
 * each row's IsSelected column: they drop rows, keep rows, or snapshot them into SaveData, which
 * Return later puts back. Permissions read in the constructor decide which controls show and
 * whether results are limited to the current user's own orders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Common;
using Common.Model;
using Common.Utils;
using TELREBEX.Base.Include;
using TELREBEX.Base.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Text.RegularExpressions;
using Common.Export;
using Common.Ext;
using System.Linq;
using Common.Ext.Models;
using System.Data.SqlClient;
using System.ComponentModel;
using TELREBEX.Base.Data;
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.Views.Finance;
using System.Collections;
using System.Windows.Documents;
using TELREBEX.Base.Views.WIN;

namespace TELREBEX.Base.ViewModels.Finance
{
    class CostInquiryViewModel : NotificationObject
    {

        /// <summary>
        /// Size of the first block Query asks for; type "1" copies it into PageArgument.RowsStart
        /// as the first row window.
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
        /// Chooses which order column(s) Query matches Number against: 0 waybill, 1 tracking, 2 any
        /// of six number columns, 3 reference, 4 the telrebex number, 5 lading, 6 container. Any
        /// other value adds no number condition.
        /// </summary>
        private int _numberType;
        public int NumberType       //选中号码类型ID；
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                RaisePropertyChanged("NumberType");
            }
        }

        /// <summary>
        /// Free text holding one or more numbers separated by any whitespace; Query splits it into
        /// tokens before matching.
        /// </summary>
        public string _number;
        public string Number      //输入的号
        {
            get { return _number; }
            set
            {
                _number = value;
                RaisePropertyChanged("Number");
            }
        }




        #region BaseInfo

        //仓管员
        private string _sHiddenManagermentCommand;
        /// <summary>
        /// Holds a Visibility name for the handler selector; set to collapsed for users with the
        /// Q_Client permission, whose queries are pinned to their own name instead.
        /// </summary>
        public string IsHiddenManagermentCommand
        {
            get { return _sHiddenManagermentCommand; }
            set
            {
                _sHiddenManagermentCommand = value;
                RaisePropertyChanged("IsHiddenManagermentCommand");
            }
        }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand DetailCommand { get; private set; }
        public DelegateCommand CostAllocationCommand { get; private set; }
        public DelegateCommand BulkAddCostCommand { get; private set; }
        public DelegateCommand CostInfoCommand { get; private set; }
        public DelegateCommand<string> RefreshCommand { get; private set; }

        public DelegateCommand SelectDesCommand { get; private set; }

        public DelegateCommand FirstPageCommand { get; private set; }
        public DelegateCommand PreviousPageCommand { get; private set; }
        public DelegateCommand NextPageCommand { get; private set; }
        public DelegateCommand LastPageCommand { get; private set; }
        public DelegateCommand SelectPageSizeCommand { get; private set; }

        //货物渠道权限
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
        /// Current result set bound to the grid. Query replaces or extends it, the selection
        /// commands filter it, and Return swaps SaveData back in. Its rows carry an IsSelected
        /// column that those commands parse as a bool.
        /// </summary>
        private DataTable _dataList;

        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        /// <summary>
        /// Grid row currently selected; CostInfo reads its ORDER_ID and does nothing while it is
        /// null.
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


        #region 查询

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

        private string _clientName;

        /// <summary>
        /// Matched by Query with a contains-style LIKE on the client name; ClientId, set alongside
        /// it by Client, is not used in the query.
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        private DateTime? _beginDate;

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                RaisePropertyChanged("BeginDate");
            }
        }

        private DateTime? _endDate;

        /// <summary>
        /// Query adds one day to this date and compares with "&lt;", so orders created anywhere on
        /// the chosen end day are included.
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

        private int? _modelId;

        /// <summary>
        /// When set, Query limits results to the product channel with this id.
        /// </summary>
        public int? ModelId
        {
            get { return _modelId; }
            set
            {
                _modelId = value;
                RaisePropertyChanged("ModelId");
            }
        }

        private string _waybillNum;

        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }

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

        private string _des;

        /// <summary>
        /// Destination text. SelectDes uses it to filter the drop-down, and Query matches it
        /// against the country's Chinese name with a contains-style LIKE.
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

        //仓管员ID

        private string _managerNameId;

        /// <summary>
        /// Handler name filter. It is ignored when empty, when it equals the localized "None" text,
        /// or when the user has the Q_Client permission.
        /// </summary>
        public string ManagerNameId
        {
            get { return _managerNameId; }
            set
            {
                _managerNameId = value;
                RaisePropertyChanged("ManagerNameId");
            }
        }
        #endregion




        /// <summary>
        /// 结果集是否至读
        /// </summary>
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
        /// 选择内容的格式：仅单号、包含前缀、包含前缀及后缀
        /// </summary>
        private string _selectionFormat;

        /// <summary>
        /// Holds a selection format value; none of the methods below read it.
        /// </summary>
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
        /// 控制批量添加成本的显示与弃用
        /// </summary>
        private string _isHiddenUpdateCommand;

        public string IsHiddenUpdateCommand
        {
            get { return this._isHiddenUpdateCommand; }
            set
            {
                this._isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        /// <summary>
        /// 控制导出的显示与弃用
        /// </summary>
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

        /// <summary>
        /// 目的地
        /// </summary>
        private IList<DestinationModel> _dataDes;

        /// <summary>
        /// Destinations shown in the drop-down. SelectDes replaces it with a filtered subset of
        /// SaveDataDes, or with SaveDataDes itself when the text is blank.
        /// </summary>
        public IList<DestinationModel> DataDes
        {
            get { return this._dataDes; }
            set
            {
                this._dataDes = value;
                RaisePropertyChanged("DataDes");
            }
        }

        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return this._isDropDownOpen; }
            set
            {
                this._isDropDownOpen = value;
                RaisePropertyChanged("IsDropDownOpen");
            }
        }

        private IList<DestinationModel> _saveDataDes;

        /// <summary>
        /// Full destination list loaded in the constructor; SelectDes always filters from this,
        /// never from the already filtered DataDes.
        /// </summary>
        public IList<DestinationModel> SaveDataDes
        {
            get { return this._saveDataDes; }
            set
            {
                this._saveDataDes = value;
                RaisePropertyChanged("SaveDataDes");
            }
        }

        private int _pageSize;

        /// <summary>
        /// PageSize, CurrentPage, TotalPage and TotalCount raise change notifications only when the
        /// value actually changes; the other properties raise them on every set.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (this._pageSize != value)
                {
                    this._pageSize = value;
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
                if (this._currentPage != value)
                {
                    this._currentPage = value;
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
                if (this._totalPage != value)
                {
                    this._totalPage = value;
                    RaisePropertyChanged("TotalPage");
                }
            }
        }
        private DataTable _saveData;

        /// <summary>
        /// Snapshot of the rows selected by SaveSelected. A non-empty table switches Visible to
        /// "Visible" so the Return control appears. An empty or null table leaves Visible
        /// unchanged, and only Return collapses it again.
        /// </summary>
        public DataTable SaveData
        {
            get { return this._saveData; }
            set
            {
                this._saveData = value;
                if (this._saveData != null && this._saveData.Rows.Count > 0)
                {
                    this._visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        /// <summary>
        /// Visibility name for the Return control; it starts collapsed until SaveData receives
        /// rows.
        /// </summary>
        private string _visible = "Collapsed";

        public string Visible
        {
            get { return this._visible; }
            set
            {
                this._visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// 数据总数
        /// </summary>
        private int _totalCount;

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



        #endregion

        /// <summary>
        /// Sets the control visibility flags from permissions, wires the commands, loads the
        /// destination lists and starts on page 1. Bulk cost entry stays collapsed unless the user
        /// holds the localized AddCost permission. RefreshCommand shares Query with QueryCommand,
        /// so its command parameter selects the same "1"/"2" behaviour.
        /// </summary>
        public CostInquiryViewModel()
        {
            IsHiddenManagermentCommand = VisibilityModel.VISIBLE;
            IsHiddenProductChannelTypeCommand = VisibilityModel.VISIBLE;
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenExportCommand = VisibilityModel.VISIBLE;
            if (Common.UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddCost")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            //判断是否有仓管员权限
            if (Common.UserPermition.HasPermition("Q_Client"))
            {
                IsHiddenManagermentCommand = VisibilityModel.COLLAPSED;
            }
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            this.QueryCommand = new DelegateCommand<string>(Query);
            this.ClientCommand = new DelegateCommand(Client);
            this.ExportCommand = new DelegateCommand<DataGrid>(Export);
            this.BulkAddCostCommand = new DelegateCommand(BulkAddCost);
            this.CostInfoCommand = new DelegateCommand(CostInfo);
            this.RefreshCommand = new DelegateCommand<string>(Query);
            this.SelectDesCommand = new DelegateCommand(SelectDes);
            // Destination().ProvideValue() is called twice, once for the list shown and once for
            // the list SelectDes filters from.
            DataDes = new Destination().ProvideValue();
            SaveDataDes = new Destination().ProvideValue();
            CurrentPage = 1;
        }

        //选择目的地
        private void SelectDes()
        {
            try
            {
                // Blank input restores the full list rather than filtering.
                if (string.IsNullOrWhiteSpace(Des))
                {
                    DataDes = SaveDataDes;
                }
                else
                {
                    char[] charArrayText = Des.ToCharArray();
                    // Each pass reassigns DataDes from the full list, so only the last character
                    // decides which filter applies. For example, "ab" followed by a CJK character
                    // filters on Cname, while that character followed by "ab" filters on
                    // Code/Ename.
                    for (int j = 0; j < charArrayText.Length; j++)
                    {
                        //判断输入的是中文字符,还是英文字符；
                        //判断依据：中文字符>=19968 && 中文字符<=40891，参考：https://zh.wikipedia.org/wiki/CJK%E7%BB%9F%E4%B8%80%E6%B1%89%E5%AD%97
                        if ((int)(charArrayText[j]) >= 19968 && (int)(charArrayText[j]) <= 40891)//输入的中文则根据中文字符查询
                        {
                            DataDes = SaveDataDes.Where(p => p.Cname.Contains(Des)).ToList<DestinationModel>();
                        }
                        else//输入的英文
                        {
                            // Codes are compared upper-cased and trimmed, and English names
                            // trimmed with their case kept. Entries with an empty Code are
                            // excluded before Ename is looked at.
                            DataDes = SaveDataDes.Where(P => (!string.IsNullOrEmpty(P.Code)) && (P.Code.Contains(Des.ToUpper().Trim()) || P.Ename.Contains(Des.Trim()))).ToList<DestinationModel>();
                        }
                    }
                }
                // The drop-down is opened after every search, even when the filter matched
                // nothing.
                IsDropDownOpen = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Opens the bulk cost dialog modally and reloads from the first block only when it closes
        /// with a true result; a false or null result leaves the grid untouched.
        /// </summary>
        public void BulkAddCost()
        {
            CostBatchAddWindow window = new CostBatchAddWindow();
            var isRefresh = window.ShowDialog();
            if (isRefresh == true)
            {
                Query("1");
            }
        }

        /// <summary>
        /// Opens the cost detail dialog for the selected row's ORDER_ID, converted to a nullable
        /// int. A true dialog result reloads the first block so edited costs show.
        /// </summary>
        public void CostInfo()
        {
            if (Row == null)
            {
                return;
            }
            CostInfoWindow window = new CostInfoWindow();
            (window.DataContext as CostInfoViewModel).OrderId = Common.Utils.Converter.Convert<int?>(Row["ORDER_ID"]);
            var isRefresh = window.ShowDialog();
            if (isRefresh == true)
            {
                Query("1");
            }
        }

        /// <summary>
        /// Deletes every checked row from DataList in place and updates TotalCount. A missing or
        /// unparsable IsSelected value throws, and the exception is shown as a message.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // ToList materializes the matches first, because removing rows while the query is
                // still enumerating the table would fail.
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in rows)
                {
                    DataList.Rows.Remove(row);
                }
                TotalCount = DataList.Rows.Count;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Replaces DataList with a new table holding only the checked rows, in their original
        /// order. Swapping in a new table is what makes the grid binding refresh.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable newDataTable = new DataTable();
                // Clone copies the columns only. Rows are then added from ItemArray as new rows,
                // because a DataRow cannot belong to two tables.
                newDataTable = DataList.Clone();
                foreach (var row in rows)
                {
                    newDataTable.Rows.Add(row.ItemArray);
                }
                DataList = newDataTable;
                TotalCount = DataList.Rows.Count;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Copies the checked rows into SaveData without changing DataList. Saving any rows makes
        /// the Return control visible.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable newDataTable = new DataTable();
                newDataTable = DataList.Clone();
                foreach (var row in rows)
                {
                    newDataTable.Rows.Add(row.ItemArray);
                }
                SaveData = newDataTable;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Puts the SaveData snapshot back as the grid's data and hides the Return control. If
        /// nothing was saved, DataList becomes null and reading its row count throws; that error is
        /// shown as a message.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = SaveData;
                Visible = "Collapsed";
                TotalCount = DataList.Rows.Count;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Builds the WHERE fragments and a positional parameter list, then runs the query in the
        /// background. The "?" placeholders are positional, so each value must be added to
        /// parameters in the same order its fragment is appended to sqlFormat. Type "1" clears the
        /// grid and loads the first block, type "2" appends the next block, and any other value
        /// leaves the row window as it is.
        /// </summary>
        public void Query(string type)
        {
            List<object> parameters = new List<object>();
            string sqlFormat = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add(ClientName);
                    // Both this and the destination filter build a contains match by concatenating
                    // '%' around the bound value in SQL, so the value itself needs no wildcards.
                    sqlFormat += " and  ot.name like '%'|| ? || '%' ";
                }
                if (BeginDate != null)
                {
                    parameters.Add(BeginDate);
                    sqlFormat += "  and trunc(o.create_date)>=to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }
                if (EndDate != null)
                {
                    // The end date is moved to the following day because the comparison below is
                    // strict. For example, an end date D becomes D+1, and "trunc(create_date) <
                    // D+1" keeps every order created on D.
                    DateTime? endTime = DateTime.Parse(EndDate.ToString()).AddDays(1);
                    parameters.Add(endTime);
                    sqlFormat += " and trunc(o.create_date)< to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }
                List<string> str = new List<string>();

                if (!string.IsNullOrWhiteSpace(Number))
                {
                    // Splits on runs of whitespace, so spaces, tabs and line breaks between
                    // numbers all separate tokens. Empty pieces, such as one from leading
                    // whitespace, are dropped. For example, " A1  B2\nC3" yields A1, B2 and C3.
                    foreach (string item in Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string itemTrim = item.ToString().Trim();
                            str.Add(itemTrim);
                        }
                    }
                }
                //查询条件不输入号码，查询全部
                #region SqlInfo
                if (NumberType == 2)  //支持单号条件查询
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // C# evaluates arguments left to right, so each getOracleSQLLike call,
                        // which is handed the shared parameters list, runs in the same order as
                        // its {0}..{5} slot in the OR group.
                        sqlFormat += string.Format("and ({0} or  {1}  or  {2} or {3} or {4} or {5}) ", SqlUtils.getOracleSQLLike(str, "o.waybill_num", parameters),
                               SqlUtils.getOracleSQLLike(str, "o.tracking_Num", parameters), SqlUtils.getOracleSQLLike(str, "o.refer_num", parameters),
                                SqlUtils.getOracleSQLLike(str, "o.telrebex_num", parameters), SqlUtils.getOracleSQLLike(str, "OTT.LADING_NUM", parameters),
                                SqlUtils.getOracleSQLLike(str, "OTT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == 0)    //支持运单号条件查询
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0})", SqlUtils.getOracleSQLLike(str, "o.waybill_num", parameters));
                    }
                }
                else if (NumberType == 1) //支持转单号条件查询
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0}) ", SqlUtils.getOracleSQLLike(str, "o.tracking_Num", parameters));
                    }
                }
                else if (NumberType == 3)     //支持参考号
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0})", SqlUtils.getOracleSQLLike(str, "o.refer_num", parameters));
                    }
                }
                else if (NumberType == 4) //支持FBA单号
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0})", SqlUtils.getOracleSQLLike(str, "o.telrebex_num", parameters));
                    }
                }
                else if (NumberType == 5) //支持提单号
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0})", SqlUtils.getOracleSQLLike(str, "ott.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == 6)  //支持集装箱号
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        sqlFormat += string.Format("and ({0})", SqlUtils.getOracleSQLLike(str, "ott.CONTAINER_NUM", parameters));
                    }
                }
                #endregion

                if (ModelId != null)
                {
                    parameters.Add(ModelId);
                    sqlFormat += " and  p.id = ?  ";
                }
                if (!string.IsNullOrEmpty(Des))
                {
                    parameters.Add(Des);
                    sqlFormat += "  and  c.cname like '%' || ?  || '%'  ";
                }
                // Users holding Q_Client are limited to orders whose manager_name equals the Name
                // stored in the application properties. Their ManagerNameId choice is ignored.
                if (Common.UserPermition.HasPermition("Q_Client"))
                {
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    sqlFormat += " and ( o.manager_name = ? )";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(ManagerNameId) && !ManagerNameId.Equals(Language.Get("Lang.None")))
                    {
                        parameters.Add(ManagerNameId);
                        sqlFormat += " and ( ot.manager_name= ? )";
                    }
                }
                // The channel type condition is appended on every query.
                sqlFormat += " and ( p.type  =2 )";
                // Type "1" sets the first row window: RowsStart comes from PageCount (5000 by
                // default) and RowsEnd is 0.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Type "2" moves the window forward by 5000 rows. For example, after a first query
                // (start 5000, end 0) it becomes start 10000, end 5000, and again start 15000, end
                // 10000. PageArgument is shared state, so appending depends on an earlier type "1"
                // call having set it.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }
                string sql = $@"
                                       select 
                                               o.id order_id,
                                               o.waybill_num,
                                               o.refer_num,
                                               ot.name                    client_name,
                                               ot.manager_name,
                                               c.cname                    des,
                                               o.actual_weight            weight,
                                               o.total_amount,
                                               o.create_date,
                                               bi.service_provider_amount total_cost,
                                               o.client_id,
                                               p.name                     express_name
                                          from t_order o
                                          left join t_order_tracking ott on ott.order_id=o.id
                                          left join t_country c
                                            on o.des = c.code
                                          left join t_product_channel p
                                            on o.express_model_code = p.code
                                          left join t_client ot
                                            on o.client_id = ot.id
                                          left join (select sum(bb.service_provider_amount) service_provider_amount,
                                                            bb.waybill_num
                                                       from t_service_provider_bill_item bb
                                                       left join t_order oo
                                                         on bb.waybill_num = oo.waybill_num
                                                      group by bb.waybill_num) bi
                                            on o.waybill_num = bi.waybill_num
                                         where o.status != 70 {sqlFormat}
                                         order by o.create_date desc";
                // ConvertSql receives the row window bounds set above and produces the final
                // statement; nothing is run when it returns null or empty.
                string QuerySql = SqlUtils.ConvertSql(string.Format(sql, sqlFormat),PageArgument.RowsStart,PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // Only a fresh query clears the current rows before loading, so the grid
                        // empties while the background fetch runs.
                        DataList?.Clear();
                    }
                    BackgroundWorker worker = new BackgroundWorker();
                    // Runs on a worker thread. If the request throws, the message is shown and
                    // e.Result stays null, so the completion handler keeps the existing rows.
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The IsSelectedDefaultFalse argument is passed with the query; the
                            // selection commands expect every row to have an IsSelected value that
                            // parses as a bool.
                            DataTable dataTable = DataRequest.Query(QuerySql, parameters.ToArray(), Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {
                            // A fresh query replaces the table. A "2" query when DataList is still
                            // null also takes the new table rather than appending.
                            if (type == "1" || DataList == null)
                            {
                                DataList = dataTable;
                            }
                            else if (type == "2")
                            {
                                // Appended rows are copied by ItemArray, because rows of the
                                // fetched table cannot be added to DataList directly.
                                foreach (var item in dataTable.Rows)
                                {
                                    DataList.Rows.Add((item as DataRow).ItemArray);
                                }
                            }
                            // Walks backwards so removing a row does not shift the rows still to
                            // be visited. A database null reads as DBNull, whose ToString is
                            // empty, so rows without a waybill number are removed as well.
                            for (int i = DataList.Rows.Count - 1; i >= 0; i--)
                            {
                                var row = DataList.Rows[i];
                                var f = row["WAYBILL_NUM"] == null ? "" : row["WAYBILL_NUM"].ToString();
                                if (string.IsNullOrEmpty(f))
                                {
                                    DataList.Rows.Remove(row);
                                }
                            }
                            //图标筛选 显示条数不正确问题
                            TotalCount = DataList.Rows.Count;

                        }
                        // Cleared on every completion, including when the fetch failed, so the
                        // loading indicator does not stay on.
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
        /// Opens the client picker modally and copies its ClientId and ClientName only when it
        /// closes with true.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();
            var value = window.ShowDialog();
            if (value == true)
            {
                ClientId = window.ClientId;
                ClientName = window.ClientName;
            }
        }

        /// <summary>
        /// Exports the whole DataList, not just the visible rows. Columns come from saved column
        /// settings keyed by the grid's ColumnManager id. When the table has no columns, the user
        /// is told the query is empty and no window opens.
        /// </summary>
        public void Export(DataGrid grid)
        {
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
                return;
            }
            string id = (string)grid.GetValue(ColumnManager.IdProperty);
            // When no settings are stored, or none exist for this grid's id, Columns stays empty
            // and the fixed list below is used.
            ColumnSettingModel model = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> Columns = new List<Column>();
            if (model != null)
            {
                if (id != null && model.Setting.ContainsKey(id))
                {
                    Columns = model.Setting[id];
                }
            }
            List<ExcelGridTextColumn> TextColumns = new List<ExcelGridTextColumn>();
            foreach (var item in Columns)
            {
                TextColumns.Add(new ExcelGridTextColumn(item.Header, item.Path));
            }
            // The fallback list maps ten localized headers to the column names the query returns.
            if (TextColumns.Count.Equals(0))
            {
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Price"), "TOTAL_AMOUNT"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Des"), "DES"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalCost"), "TOTAL_COST"));
                TextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LineChannel"), "EXPRESS_NAME"));
            }
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataList;
            (exportWindow.DataContext as ExportViewModel).Columns = TextColumns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.CostInquiry");
            // Show is non-modal, so the export window stays open independently of this screen.
            exportWindow.Show();
        }

    }
}
