/*
 * Drives a cost inquiry screen. It builds a parameterized SQL query over orders joined with their
 * summed costs, loads the result on a BackgroundWorker in batches, and keeps the row count, amount
 * total and weight total in step with the loaded table. Filter properties bound from the view feed
 * Query, which appends one '?' placeholder and one parameter per condition, in matching order. The
 * loaded DataTable can then be narrowed in memory by removing or keeping rows flagged IsSelected.
 * It can also be snapshotted into SaveData and later restored by Return. Destination and express
 * pickers filter in-memory lists as the user types, and Export hands the table and its columns to
 * an export window.
 */
using Common.Ext;
using Common.Ext.Models;
using Common.Model;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Finance;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using NPOI.POIFS.FileSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Holds the filter inputs, the loaded result table and its totals for the cost inquiry view.
    /// Every bindable property raises change notification under its own name through
    /// RaisePropertyChanged, so bindings must use those exact names.
    /// </summary>
    class TelrebexCostInquiryViewModel : NotificationObject
    {
        /// <summary>
        /// 移除选中项
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        /// <summary>
        /// 保留选中项
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        /// <summary>
        /// 保存选中项
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }
        /// <summary>
        /// 返回
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }
        /// <summary>
        /// 选择快递
        /// </summary>
        public DelegateCommand SelectExpCommand { get; private set; }
        /// <summary>
        /// 查询
        /// </summary>          
        public DelegateCommand<string> QueryCommand { get; private set; }
        /// <summary>
        /// 更新
        /// </summary>          
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// 添加
        /// </summary>          
        public DelegateCommand AddCommand { get; private set; }
        /// <summary>
        /// 客户定义
        /// </summary>                 
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// 删除
        /// </summary>          

        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 导出Excel
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 详情
        /// </summary>
        public DelegateCommand DetailCommand { get; private set; }

        /// <summary>
        /// 费用分摊
        /// </summary>
        public DelegateCommand CostAllocationCommand { get; private set; }

        /// <summary>
        /// 批量添加成本
        /// </summary>
        public DelegateCommand BulkAddCostCommand { get; private set; }

        /// <summary>
        /// 单条订单所有费用
        /// </summary>
        public DelegateCommand CostInfoCommand { get; private set; }

        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand<string> RefreshCommand { get; private set; }
        /// <summary>
        /// 选择目的地
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }



        /// <summary>
        /// 首页
        /// </summary>
        public DelegateCommand FirstPageCommand { get; private set; }

        /// <summary>
        /// 上一页
        /// </summary>
        public DelegateCommand PreviousPageCommand { get; private set; }
        /// <summary>
        /// 下一页
        /// </summary>
        public DelegateCommand NextPageCommand { get; private set; }
        /// <summary>
        /// 尾页
        /// </summary>
        public DelegateCommand LastPageCommand { get; private set; }

        /// <summary>
        /// 更改pageSize的大小
        /// </summary>
        public DelegateCommand SelectPageSizeCommand { get; private set; }

        /// <summary>
        /// 选择格式
        /// </summary>
        private string _selectionFormat;

        public string SelectionFormat
        {
            get
            {
                return this._selectionFormat;
            }
            set
            {
                this._selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        /// <summary>
        /// 页数
        /// </summary>
        private int _pageCount = 5000;


        /// <summary>
        /// Size of the first batch: a type "1" query sets the upper row bound to this value. Later
        /// type "2" batches in Query step by a literal 5000 rather than reading this property.
        /// </summary>
        public int PageCount
        {
            get
            {
                return this._pageCount;
            }
            set
            {
                this._pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
        }


        private string _totalFee = "0";

        /// <summary>
        /// Holds the text of DataTable.Compute over the amount column. On an empty table the sum is
        /// DBNull, so the text becomes empty rather than "0".
        /// </summary>
        public string TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                _totalFee = value;
                this.RaisePropertyChanged("TotalFee");
            }
        }

        /// <summary>
        /// Filled the same way as TotalFee, from the WEIGHT column, and left empty in the same way
        /// when no rows remain.
        /// </summary>
        private string _totalWeight = "0";
        /// <summary>
        /// 总重量
        /// </summary>
        public string TotalWeight
        {
            get
            {
                return _totalWeight;
            }
            set
            {
                _totalWeight = value;
                this.RaisePropertyChanged("TotalWeight");
            }
        }

        /// <summary>
        /// 单号类型
        /// </summary>
        private int _numberType = 0;
        /// <summary>
        /// 按号码类型查询
        /// </summary>
        public int NumberType
        {
            // Compared in Query against the NumberTypes values. A value outside that enum adds no
            // number filter at all, even when Number is filled.
            get
            {
                return this._numberType;
            }
            set
            {
                this._numberType = value;
                this.RaisePropertyChanged("NumberType");
            }
        }
        /// <summary>
        /// 单号
        /// </summary>
        public string _number = null;
        /// <summary>
        ///    单号
        /// </summary>
        public string Number
        {
            // Free text that Query splits on runs of whitespace, so several numbers can be pasted
            // at once, separated by spaces or new lines.
            get
            {
                return this._number;
            }
            set
            {
                this._number = value;
                this.RaisePropertyChanged("Number");
            }
        }
        /// <summary>
        /// 是否显示客户经理筛选
        /// </summary>
        private string _sHiddenManagermentCommand;

        /// <summary>
        /// Holds a VisibilityModel constant. The constructor collapses the manager filter for users
        /// with the Q_Client permission, because their queries are pinned to their own manager name
        /// instead.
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
                this.RaisePropertyChanged("IsHiddenManagermentCommand");
            }
        }
        /// <summary>
        /// 是否显示产品渠道类型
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
                this.RaisePropertyChanged("IsHiddenProductChannelTypeCommand");
            }
        }
        /// <summary>
        /// 产品渠道类型
        /// </summary>
        private int? _productChannelType = null;

        public int? ProductChannelType
        {
            get
            {
                return _productChannelType;
            }
            set
            {
                _productChannelType = value;
                this.RaisePropertyChanged("ProductChannelType");
            }
        }

        /// <summary>
        /// 加载中
        /// </summary>
        private bool _isLoading = false;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        private DataTable _saveData;

        /// <summary>
        /// Snapshot made by SaveSelected. The setter shows the return panel only when the table has
        /// rows, by writing _visible directly and raising Visible. It never collapses the panel;
        /// Return does that through the Visible property.
        /// </summary>
        public DataTable SaveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    this._visible = "Visible";
                    this.RaisePropertyChanged("Visible");
                }
                this.RaisePropertyChanged("SaveData");
            }
        }

        /// <summary>
        /// Holds WPF Visibility names as text and starts collapsed.
        /// </summary>
        private string _visible = "Collapsed";

        public string Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                this.RaisePropertyChanged("Visible");
            }
        }

        private DataTable _dataList;
        /// <summary>
        /// 运单列表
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
                this.RaisePropertyChanged("DataList");
            }
        }



        private DataRowView _row;
        /// <summary>
        /// 选中行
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
                this.RaisePropertyChanged("Row");
            }
        }


        /// <summary>
        /// 客户ID	
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get
            {
                return _clientId;
            }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// 客户名称
        /// </summary>
        private string _clientName;

        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _beginDate;

        public DateTime? BeginDate
        {
            get
            {
                return _beginDate;
            }
            set
            {
                _beginDate = value;
                this.RaisePropertyChanged("BeginDate");
            }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _endDate;

        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }
        private int? _modelId;

        public int? ModelId
        {
            get
            {
                return _modelId;
            }
            set
            {
                _modelId = value;
                this.RaisePropertyChanged("ModelId");
            }
        }
        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNum;

        public string WaybillNum
        {
            get
            {
                return _waybillNum;
            }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        /// <summary>
        /// 转单
        /// </summary>
        private string _transferNum;

        public string TransferNum
        {
            get
            {
                return _transferNum;
            }
            set
            {
                _transferNum = value;
                this.RaisePropertyChanged("TransferNum");
            }
        }
        /// <summary>
        /// 目的地
        /// </summary>
        private string _des;

        public string Des
        {
            get
            {
                return _des;
            }
            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }

        /// <summary>
        /// 快递名称
        /// </summary>
        private string _exp;
        public string Exp
        {
            get
            {
                return _exp;
            }
            set
            {
                _exp = value;
                this.RaisePropertyChanged("Exp");
            }
        }
        /// <summary>
        /// 管理员
        /// </summary>
        private string _managerNameId;

        public string ManagerNameId
        {
            get
            {
                return _managerNameId;
            }
            set
            {
                _managerNameId = value;
                this.RaisePropertyChanged("ManagerNameId");
            }
        }


        /// <summary>
        /// isReadOnlyTextBox
        /// </summary>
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
                this.RaisePropertyChanged("IsReadOnlyTextBox");
            }
        }

        /// <summary>
        /// 是否显示添加成本按钮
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
                this.RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        /// <summary>
        /// 是否显示导出Excel按钮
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
                this.RaisePropertyChanged("IsHiddenExportCommand");
            }
        }




        /// <summary>
        /// 运单快递列表
        /// </summary>
        private IList<ExpressModel> _dataExpress;

        /// <summary>
        /// List shown in the express picker. SelectExp replaces it with a filtered subset of
        /// SaveDataExp, and the constructor fills both lists.
        /// </summary>
        public IList<ExpressModel> DataExpress
        {
            get
            {
                return _dataExpress;
            }
            set
            {
                _dataExpress = value;
                this.RaisePropertyChanged("DataExpress");
            }
        }


        /// <summary>
        /// 运单目的地列表
        /// </summary>
        private IList<DestinationModel> _dataDes;

        /// <summary>
        /// List shown in the destination picker. SelectDes rebuilds it from SaveDataDes on each
        /// call.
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
        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get
            {
                return _isDropDownOpen;
            }
            set
            {
                _isDropDownOpen = value;
                this.RaisePropertyChanged("IsDropDownOpen");
            }
        }

        private IList<ExpressModel> _saveDataExp;

        /// <summary>
        /// Full express list loaded in the constructor. It serves only as the source that SelectExp
        /// filters from, so the shown list can be restored when the text is cleared.
        /// </summary>
        public IList<ExpressModel> SaveDataExp
        {
            get
            {
                return _saveDataExp;
            }
            set
            {
                _saveDataExp = value;
                this.RaisePropertyChanged("SaveDataExp");
            }
        }

        private IList<DestinationModel> _saveDataDes;

        /// <summary>
        /// Full destination list, kept as the source SelectDes filters from and restores when the
        /// input is blank.
        /// </summary>
        public IList<DestinationModel> SaveDataDes
        {
            get
            {
                return _saveDataDes;
            }
            set
            {
                _saveDataDes = value;
                this.RaisePropertyChanged("SaveDataDes");
            }
        }
        /// <summary>
        /// 每页显示记录数量
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// Unlike most properties here, these paging setters raise notification only when the value
        /// actually changes.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }
        /// <summary>
        /// 当前页
        /// </summary>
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
        /// <summary>
        /// 总页数
        /// </summary>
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
        /// <summary>
        /// 数据总条数
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// Recomputed from DataList.Rows.Count after every load and every in-memory narrowing, so
        /// it counts loaded rows, not all matches in the database.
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
        /// <summary>
        /// 查询初始化
        /// </summary>
        public TelrebexCostInquiryViewModel()
        {
            // Visibility defaults: the manager filter, channel filter and export button are shown.
            // Add-cost stays hidden until the permission check below shows it.
            this.IsHiddenManagermentCommand = Models.VisibilityModel.VISIBLE;
            this.IsHiddenProductChannelTypeCommand = Models.VisibilityModel.VISIBLE;
            this.IsHiddenUpdateCommand = Models.VisibilityModel.COLLAPSED;
            this.IsHiddenExportCommand = Models.VisibilityModel.VISIBLE;
            // The add-cost permission is looked up by the localized text of a language key, so
            // this check depends on that text matching the stored permission name.
            if (Common.UserPermition.HasPermition(Data.Language.Get("Lang.RolePermissionsSetting.AddCost").ToString()) == true)
                this.IsHiddenUpdateCommand = Models.VisibilityModel.VISIBLE;
            if (Common.UserPermition.HasPermition("Q_Client") == true)
                this.IsHiddenManagermentCommand = Models.VisibilityModel.COLLAPSED;

            // Query and Refresh share one handler. The string command parameter picks a fresh
            // search ("1") or the next batch ("2").
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            BulkAddCostCommand = new DelegateCommand(BulkAddCost);
            CostInfoCommand = new DelegateCommand(CostInfo);
            RefreshCommand = new DelegateCommand<string>(Query);
            SelectDesCommand = new DelegateCommand(SelectDes);
            SelectExpCommand = new DelegateCommand(SelectExp);
            // Each list is provided twice: the Data* lists are what the pickers display, and the
            // SaveData* lists keep the full set that the type-ahead filters rebuild from.
            this.DataDes = new Destination().ProvideValue();
            this.DataExpress = new ExpressProduct().ProvideValue();
            this.SaveDataDes = new Destination().ProvideValue();
            this.SaveDataExp = new ExpressProduct().ProvideValue();
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);

        }

        /// <summary>
        /// Type-ahead filter for the destination picker. It rebuilds DataDes from the full
        /// SaveDataDes list and then opens the drop-down.
        /// </summary>
        private void SelectDes()
        {
            try
            {
                // Blank or whitespace-only input restores the full list.
                if (string.IsNullOrWhiteSpace(this.Des))
                    this.DataDes = this.SaveDataDes;
                else
                {
                    char[] chs = this.Des.ToCharArray();
                    // The filter is rerun once per character and each pass overwrites DataDes, so
                    // the kind of the final character decides which filter is kept. For "中A" the
                    // last character is outside the range, so the code and English-name filter
                    // runs on the whole text.
                    for (int i = 0; i < chs.Length; i++)
                    {
                        // 中文汉字的范围
                        if (chs[i] >= 0x4e00 && chs[i] <= 0x9fbb)
                        {
                            // A CJK character searches the Chinese name with the untrimmed text as
                            // typed.
                            this.DataDes = this.SaveDataDes.Where(p => p.Cname.Contains(this.Des)).ToList();
                        }
                        else
                        {
                            // Otherwise codes are matched against the upper-cased trimmed text,
                            // and English names against the trimmed text as typed. Entries with an
                            // empty Code are rejected before either test, so they never match on
                            // this branch.
                            this.DataDes = this.SaveDataDes.Where(P => !string.IsNullOrEmpty(P.Code) && (P.Code.Contains(this.Des.ToUpper().Trim()) || P.Ename.Contains(this.Des.Trim()))).ToList();
                        }
                    }
                }
                this.IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same type-ahead scheme as SelectDes, over express products. It matches Name on both
        /// branches instead of Cname and Ename.
        /// </summary>
        private void SelectExp()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.Exp))
                    this.DataExpress = this.SaveDataExp;
                else
                {
                    char[] chs2 = this.Exp.ToCharArray();
                    for (int i = 0; i < chs2.Length; i++)
                    {
                        // 中文汉字的范围
                        if (chs2[i] >= 0x4e00 && chs2[i] <= 0x9fbb)
                        {
                            this.DataExpress = this.SaveDataExp.Where(p => p.Name.Contains(this.Exp)).ToList();
                        }
                        else
                        {
                            this.DataExpress = this.SaveDataExp.Where(P =>!string.IsNullOrEmpty(P.Code) && ( P.Code.Contains(this.Exp.ToUpper().Trim()) || P.Name.Contains(this.Exp.Trim()))).ToList();
                        }
                    }
                }
                // IsDropDownOpen is shared by both pickers, so either filter sets the same flag.
                this.IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 批量添加成本
        /// </summary>
        public void BulkAddCost()
        {
            // The window is modal. Only a true dialog result reruns the search from the first
            // batch, which replaces any rows narrowed or appended in memory.
            CostBatchAddWindow Window = new CostBatchAddWindow();
            if (Window.ShowDialog() == true)
                Query("1");
        }

        /// <summary>
        /// 单条订单所有费用
        /// </summary>
        public void CostInfo()
        {
            if (Row == null)
            {
                return;
            }

            CostInfoWindow Window = new CostInfoWindow();

            #region 逻辑

            // The window creates its own view model. The order id is written into it before
            // ShowDialog, so the value is in place when the dialog opens.
            CostInfoViewModel model = Window.DataContext as CostInfoViewModel;

            model.OrderId = Converter.Convert<int?>(Row["ORDER_ID"]);

            #endregion 逻辑

            if (Window.ShowDialog() == true)
                Query("1");
        }

        /// <summary>
        /// Deletes the rows flagged IsSelected from the loaded table in place and recomputes the
        /// count, amount and weight. The database is not touched.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (this.DataList == null)
                {
                    MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // Rows are collected into a list first because removing them while enumerating the
                // table would break the enumeration. Each IsSelected value must read as "True" or
                // "False"; anything else, including DBNull, makes bool.Parse throw and the catch
                // show the message.
                List<DataRow> removeRows = this.DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in removeRows)
                {
                    this.DataList.Rows.Remove(row);
                }
                this.TotalCount = this.DataList.Rows.Count;
                // The "true" filter selects every row. After the last row is removed, both sums
                // come back empty.
                this.TotalFee = this.DataList.Compute("sum(total_amount)", "true").ToString();//总价格
                this.TotalWeight = this.DataList.Compute("sum(WEIGHT)", "true").ToString();//重量
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Counterpart of RemoveSelectedItem: it replaces DataList with a new table holding only
        /// the rows flagged IsSelected.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (this.DataList == null)
                {
                    MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> removeRows = this.DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();//把选中行拿出来
                DataTable SaveTable = new DataTable();
                // Clone copies the columns without rows, and ItemArray copies each row's values,
                // because a DataRow cannot be added to a second table. Assigning the new table
                // raises DataList, so the grid rebinds.
                SaveTable = this.DataList.Clone();
                foreach (var row in removeRows)
                {
                    SaveTable.Rows.Add(row.ItemArray);
                }
                this.DataList = SaveTable;
                this.TotalCount = this.DataList.Rows.Count;
                this.TotalFee = this.DataList.Compute("sum(total_amount)", "true").ToString();//总价格
                this.TotalWeight = this.DataList.Compute("sum(WEIGHT)", "true").ToString();//重量
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies the selected rows into SaveData without changing DataList. This reveals the
        /// return panel when at least one row was selected, and a later Return puts the snapshot
        /// back as the working list.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (this.DataList == null)
                {
                    MessageBox.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                List<DataRow> removeRows = this.DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable SaveTable = new DataTable();
                SaveTable = this.DataList.Clone();
                foreach (var row in removeRows)
                {
                    SaveTable.Rows.Add(row.ItemArray);
                }
                this.SaveData = SaveTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Makes the saved snapshot the working table and hides the panel. If nothing was saved
        /// yet, DataList is first set to null, reading its rows then throws, and the catch shows
        /// the message.
        /// </summary>
        public void Return()
        {
            try
            {
                this.DataList = this.SaveData;
                this.Visible = "Collapsed";
                this.TotalCount = this.DataList.Rows.Count;
                this.TotalFee = this.DataList.Compute("sum(total_amount)", "true").ToString();//总价格
                this.TotalWeight = this.DataList.Compute("sum(WEIGHT)", "true").ToString();//重量
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds the filter clause and its positional parameters, picks the row window from type,
        /// and loads the rows on a BackgroundWorker. With type "1" it starts a fresh search and
        /// with "2" it appends the next batch. Any other value leaves the window and the loaded
        /// table as they are, apart from the cleanup and totals after loading.
        /// </summary>
        public void Query(string type)
        {
            // Each condition appends its '?' and its value in the same block, so parameter order
            // matches placeholder order in the final text. New conditions must keep that pairing
            // and their place in the sequence.
            List<object> parameters = new List<object>();
            string where = "";
            try
            {
                if (!string.IsNullOrEmpty(this._clientName))
                {
                    // The client name is matched as a substring. ClientId from the picker plays no
                    // part in this filter.
                    parameters.Add(this._clientName);
                    where += " and  ot.client_name like '%'|| ? || '%' ";
                }

                if (this.BeginDate.HasValue)
                {
                    // Creation dates are compared by day through trunc, and the start day is
                    // inclusive.
                    parameters.Add(this.BeginDate);
                    where += "  and trunc(ot.create_date)>=to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }

                if (this.EndDate.HasValue)
                {
                    // An end day D becomes D+1 under a strict less-than, so every order created on
                    // D itself is still included.
                    DateTime myEndDate = DateTime.Parse(this.EndDate.ToString()).AddDays(1);
                    parameters.Add(myEndDate);
                    where += " and trunc(ot.create_date)< to_date(?,'yyyy-MM-dd  HH24:MI:SS') ";
                }

                var array = new List<string>();//单号列表
                if (!string.IsNullOrWhiteSpace(this._number))//多选
                {
                    // Splitting on runs of whitespace turns "A  B", a new line and "C" into A, B
                    // and C. Empty pieces from leading or trailing whitespace are dropped by the
                    // check below.
                    foreach (string item in Regex.Split(this._number, @"\s{1,}", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string itemNnumber = item.ToString().Trim();
                            array.Add(itemNnumber);
                        }
                    }
                }
                // With ALL, the same number list is matched against six columns. BuildNumberLike
                // runs six times, left to right as C# evaluates arguments, and each call appends
                // the whole list again. Two numbers therefore add twelve parameters, in the same
                // order as {0} to {5}.
                if (NumberType == (int)NumberTypes.ALL)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0} or  {1}  or  {2} or {3} or {4} or {5}) "
                            , BuildNumberLike(array, "ot.waybill_num", parameters), BuildNumberLike(array, "ot.tracking_Num", parameters)
                            , BuildNumberLike(array, "ot.refer_num", parameters), BuildNumberLike(array, "ot.telrebex_num", parameters), BuildNumberLike(array, "OT.LADING_NUM", parameters), BuildNumberLike(array, "OT.CONTAINER_NUM", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.WaybillNum)
                {
                    // Each single-column choice below adds the list once. The repeated whitespace
                    // guard means the list always holds at least one value when BuildNumberLike
                    // runs.
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0})", BuildNumberLike(array, "ot.waybill_num", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.TrackingNum)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0}) ", BuildNumberLike(array, "ot.tracking_Num", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.ReferNum)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0})", BuildNumberLike(array, "ot.refer_num", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.TELREBEX)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0})", BuildNumberLike(array, "ot.telrebex_num", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.LadingNum)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0})", BuildNumberLike(array, "OT.LADING_NUM", parameters));
                    }
                }
                else if (NumberType == (int)NumberTypes.ContainerNum)
                {
                    if (!string.IsNullOrWhiteSpace(this._number))//多选
                    {
                        where += string.Format("and ({0})", BuildNumberLike(array, "OT.CONTAINER_NUM", parameters));
                    }
                }

                if (this.ModelId.HasValue)
                {
                    // express_id is matched exactly against ModelId.
                    parameters.Add(this.ModelId);
                    where += " and  ot.express_id = ?  ";
                }

                if (!string.IsNullOrEmpty(this._des))
                {
                    // In the result set, des holds the country name looked up by code, so this
                    // substring test runs on that name rather than on the code.
                    parameters.Add(this._des);
                    where += "  and  ot.des like '%' || ?  || '%'  ";
                }

                //只能查看本人负责的客户
                if (Common.UserPermition.HasPermition("Q_Client") == true)
                {
                    // Users with Q_Client see only orders whose manager_name equals the logged-in
                    // name kept in the application properties. Any manager chosen in the filter is
                    // ignored for them.
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                    where += " and ( ot.manager_name = ? )";
                }
                else
                {
                    // For other users a chosen manager filters exactly. A choice equal to the
                    // localized "none" text means no manager filter.
                    if (!string.IsNullOrWhiteSpace(this.ManagerNameId) && !(this.ManagerNameId.Equals(Data.Language.Get("Lang.None"))))
                    {
                        parameters.Add(this.ManagerNameId);
                        where += " and ( ot.manager_name = ? )";
                    }
                }


                where += " and ( ot.product_channel_type = 1 )";
                // The channel-type condition just above is fixed at 1 for every query. Worked
                // window: type "1" sets RowsStart to PageCount (5000) and RowsEnd to 0. Each later
                // type "2" then moves the window to 10000/5000, then 15000/10000, and so on.
                if (type == "1")// 查询时从头开始
                {
                    PageArgument.RowsStart = this.PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")// 继续加载下一批5000条数据
                {
                    // RowsEnd takes the previous upper bound before RowsStart moves, so
                    // consecutive batches meet without a gap or overlap.
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }


                // The inner ot query flattens each order with its client, tracking and channel
                // details and replaces des with the country name. ct sums t_cost amounts per
                // order, then per waybill. Because ct drives the right join, only waybills with
                // cost rows appear, each with its total_cost. Orders with status 70 are left out,
                // and {0} receives the clause built above, which always starts with "and".
                string sql = string.Format(@"
                                            select
                                            ot.*,
                                            ct.total_cost from (select
                                            o.id order_id,
                                            c.name         client_name,
                                            c.manager_name,
                                            o.status as order_status,
                                            o.create_date,
                                            e.name         express_name,
                                            e.id express_id,
                                            o.waybill_num,
                                            o.refer_num,
                                            o.tracking_num,
                                            O.telrebex_num,
                                             OTT.LADING_NUM,
                                             OTT.CONTAINER_NUM,
                                            o.weight,
                                            e.type as product_channel_type,
                                            o.total_amount,
                                            (select c.cname from t_country c where c.code = o.des and rownum =1) as des
                                            from t_order o
                                             LEFT JOIN T_ORDER_TRACKING OTT ON OTT.ORDER_ID=O.ID
                                            left join t_client c on o.client_id = c.id
                                            left join t_product_channel e on o.express_model_code = e.code ) ot
                                            right join (select sum(t.amount) total_cost,t.waybill_num from
                                                       ( 
                                                         select c.waybill_num, c.amount
                                                           from (
                                                                  select o.waybill_num, co.other_cost amount
                                                                   from t_order o
                                                                  right join (select sum(cc.amount) other_cost, cc.order_id
                                                                                from t_cost cc
                                                                               group by cc.order_id) co
                                                                     on o.id = co.order_id) c) t group by t.waybill_num)ct
                                                                     on ot.waybill_num=ct.waybill_num where 1=1 and ot.order_status!=70  {0}  order by ot.order_id desc", where);

                // SqlUtils.ConvertSql applies the row window. An empty result skips loading
                // entirely, leaving DataList and the totals untouched.
                string QuerySql = Include.SqlUtils.ConvertSql(sql, PageArgument.RowsStart, PageArgument.RowsEnd);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")// 当是查询时，先清除在查询
                    {
                        // A fresh search empties the current table at once, before the background
                        // load starts.
                        this.DataList?.Clear();
                    }
                    BackgroundWorker worker = new BackgroundWorker();
                    // DoWork runs off the UI thread. On failure e.Result stays null, so the
                    // completion handler skips the table update and only clears IsLoading.
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.IsLoading = true;
                            DataTable list = Include.DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = list;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    // RunWorkerCompleted runs back on the thread that started the worker, which
                    // lets it change DataList and the totals for the bound view.
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable list = (DataTable)e.Result;
                        if (list != null)
                        {
                            // A missing DataList is treated as a first load even for type "2".
                            // Otherwise type "2" copies each new row's values onto the end of the
                            // existing table, which needs the same column layout.
                            if (type == "1" || DataList == null)
                            {
                                this.DataList = list;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in list.Rows)
                                {
                                    this.DataList.Rows.Add(dr.ItemArray);//添加到dataList行
                                }
                            }

                            //去掉没有运单号的
                            for (int r = this.DataList.Rows.Count - 1; r >= 0; r--)
                            {
                                // Walking backwards keeps indexes valid while rows are removed.
                                // Rows whose WAYBILL_NUM is null, DBNull or empty are dropped from
                                // the whole table, earlier batches included, before the totals are
                                // taken.
                                DataRow row = this.DataList.Rows[r];
                                if (string.IsNullOrEmpty(row["WAYBILL_NUM"] == null ? "" : row["WAYBILL_NUM"].ToString()))
                                {
                                    this.DataList.Rows.Remove(row);
                                }
                            }
                            // Totals cover only the rows kept after that cleanup.
                            this.TotalCount = this.DataList.Rows.Count;
                            this.TotalFee = this.DataList.Compute("sum(TOTAL_AMOUNT)", "true").ToString();//总价格
                            this.TotalWeight = this.DataList.Compute("sum(WEIGHT)", "true").ToString();//重量
                        }
                        // Cleared whether or not a result arrived, so the loading indicator does
                        // not stay on after a failed query.
                        this.IsLoading = false;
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
        /// Returns one "column like '%'||?||'%'" test per value, joined with "or" and wrapped in
        /// parentheses. It appends the matching values to parameters in the same order. For values
        /// A and B on ot.telrebex_num it gives "(ot.telrebex_num like ... or ot.telrebex_num like ...)" and adds
        /// A, B.
        /// </summary>
        private static string BuildNumberLike(IList<string> values, string column, List<object> parameters)
        {
            List<string> parts = new List<string>();
            foreach (string value in values)
            {
                // The value and its placeholder are added in the same step, so their positions
                // stay matched.
                parameters.Add(value);
                parts.Add(column + " like '%' || ? || '%'");
            }
            // An empty list would give "()". Query calls this only when the number text has
            // content, so at least one value is present.
            return "(" + string.Join(" or ", parts) + ")";
        }

        /// <summary>
        /// Opens the client picker. On a true dialog result it copies the chosen id and name, and
        /// the name is what Query filters on.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();

            if (window.ShowDialog() == true)
            {
                this.ClientId = window.ClientId;
                this.ClientName = window.ClientName;
            }
        }

        /// <summary>
        /// Builds the column list for the export window from the layout saved for this grid,
        /// falling back to a fixed set, then opens the window.
        /// </summary>
        public void Export(DataGrid grid)
        {
            if (this.DataList == null || this.DataList.Columns.Count == 0)
            {
                MessageBox.Show(Data.Language.Get("Lang.QueryEmpty"));
                return;
            }

            // The grid's id, read through ColumnManager.IdProperty, is the key into the saved
            // layouts. With no id, no saved settings or no entry for the id, the list stays empty.
            string Id = (string)((DataGrid)grid).GetValue(ColumnManager.IdProperty);

            ColumnSettingModel columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();

            List<Column> columns = new List<Column>();

            if (columnSetting != null && Id != null)
            {
                if (columnSetting.Setting.ContainsKey(Id))
                {
                    columns = columnSetting.Setting[Id];
                }
            }

            // 选择列
            List<Common.Export.ExcelGridTextColumn> HeadColumn = new List<Common.Export.ExcelGridTextColumn>();
            foreach (Column column in columns)
            {
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(column.Header, column.Path));
            }
            // Nine default columns are used when no saved layout applies. Their paths are the
            // upper-case column names of the query result.
            if (HeadColumn.Count.Equals(0))
            {
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.CreationTime"), "CREATE_DATE"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.ReferenceNo"), "REFER_NUM"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.Weight"), "WEIGHT"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.Price"), "TOTAL_AMOUNT"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.Des"), "DES"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.TotalCost"), "TOTAL_COST"));
                HeadColumn.Add(new Common.Export.ExcelGridTextColumn(Data.Language.Get("Lang.LineChannel"), "EXPRESS_NAME"));
            }
            Common.Export.ExportWindow Window = new Common.Export.ExportWindow();
            (Window.DataContext as Common.Export.ExportViewModel).DataSouce = this.DataList;
            (Window.DataContext as Common.Export.ExportViewModel).Columns = HeadColumn;
            (Window.DataContext as Common.Export.ExportViewModel).Name = Data.Language.Get("Lang.CostInquiry");
            // Show returns at once, so this view stays usable while the export window is open.
            Window.Show();
        }
    }

    /// <summary>
    /// The number kinds of the NumberType search field, as the twin page writes them as literals.
    /// </summary>
    internal enum NumberTypes
    {
        WaybillNum = 0,
        TrackingNum = 1,
        /// <summary>
        /// ALL makes Query search six number columns at once instead of one.
        /// </summary>
        ALL = 2,
        ReferNum = 3,
        TELREBEX = 4,
        LadingNum = 5,
        ContainerNum = 6
    }
}
