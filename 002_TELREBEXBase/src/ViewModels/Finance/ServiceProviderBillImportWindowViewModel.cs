/*
 * Imports a carrier's bill into an editable grid, matches each bill line to an order, runs cost
 * trials, and posts the bill to the server for saving. Query rebuilds the grid's DataTable schema
 * and, for a stored bill Id, reloads the header fields and stored lines. AddDetails takes a sheet
 * from a dialog, and a BackgroundWorker matches its lines against T_ORDER in parallel before
 * replacing DataTable with the result. CostTrial posts the selected rows from pool threads and
 * writes the replies back through the UI dispatcher. Add checks the header and lines, totals them,
 * and sends one JSON body. TotalFee is recomputed after the grid changes.
 */
using Common;
using Common.Events;
using Common.Export;
using Common.Utils;
using Common.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;
using System.Configuration;
using Newtonsoft.Json;
using TELREBEX.Base.Data;
using Microsoft.Win32;
using Common.Utils.WinDlg;
using TELREBEX.Base.Models;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.Finance;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// View model for the bill import window. Its header properties and DataTable are shared by
    /// every command. Work in AddDetails reads ServiceProviderId, ExchangeRate and MatchingMethod
    /// as each line is processed, and CostTrial reads SettingValue as each reply is written, not
    /// when the command starts.
    /// </summary>
    internal class ServiceProviderBillImportWindowViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddDetailsCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand DateClickCommand { get; private set; }
        public DelegateCommand CurrencyCommand { get; private set; }
        public DelegateCommand SettingCommand { get; private set; }
        public DelegateCommand CostTrialCommand { get; private set; }

        private string _selectionFormat;
        /// <summary>
        /// 转单号分格方式
        /// </summary>
        public string SelectionFormat
        {
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
            get
            {
                return _selectionFormat;
            }
        }
        /// <summary>
        /// Calls SerializeUtils.Get on every read and keeps no copy, so each comparison in
        /// CostTrial fetches the settings again. WeightError and CostError come from here.
        /// </summary>
        private OrderInputPreSettingModel SettingValue
        {           
            get
            {
                return SerializeUtils.Get<OrderInputPreSettingModel>();
            }
        }

        /// <summary>
        /// Connects the commands to their handlers and loads nothing. DataTable stays null until
        /// Query or AddDetails runs, and Export, Delete and CostTrial each handle that null before
        /// touching it.
        /// </summary>
        public ServiceProviderBillImportWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            ExportCommand = new DelegateCommand(Export);
            DeleteCommand = new DelegateCommand(Delete);
            DateClickCommand = new DelegateCommand(DateClick);
            SettingCommand = new DelegateCommand(Setting);
            CostTrialCommand = new DelegateCommand(CostTrial);
            QueryCommand = new DelegateCommand(Query);
            AddDetailsCommand = new DelegateCommand(AddDetails);
        }

        #region 数据
        #region 头部
        /// <summary>
        /// Query loads a header and lines only when this is greater than zero, so null or 0 loads
        /// nothing. Add sends it unchanged as id.
        /// </summary>
        private int? _id;
        /// <summary>
        /// 头部Id           
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Add refuses to save while this is null or empty. Query fills it from the stored header.
        /// </summary>
        private string _billNum;
        /// <summary>
        /// 账单名称
        /// </summary>
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                this.RaisePropertyChanged("BillNum");
            }
        }

        /// <summary>
        /// AddDetails will not open the import dialog while this is null, and Add will not save.
        /// Each matched line copies this value into its SERVICEPROVIDER_ID.
        /// </summary>
        private int? _serviceProviderId;
        /// <summary>
        /// 服务商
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

        // 匹配字段方式 0 转单号/运单号 1 追踪号/过仓单号 2 参考号 3 fba号 
        private int? _matchingMethod;
        /// <summary>
        /// 匹配字段方式 0 转单号/运单号 1 追踪号/过仓单号 2 参考号 3 fba号 
        /// </summary>
        public int? MatchingMethod
        {
            get { return _matchingMethod; }
            set
            {
                _matchingMethod = value;
                this.RaisePropertyChanged("MatchingMethod");
            }
        }

        /// <summary>
        /// AddDetails sets this from the import dialog and Add requires it. No amount in this class
        /// is converted by it; converted costs use ExchangeRate alone.
        /// </summary>
        private string _currency;
        /// <summary>
        /// 币制
        /// </summary>
        public string Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                this.RaisePropertyChanged("Currency");
            }
        }


        /// <summary>
        /// AddDetails multiplies each imported cost by this value to get SERVICEPROVIDER_COST. Add
        /// rejects null or negative values but accepts zero, which turns every converted cost into
        /// 0.
        /// </summary>
        private decimal? _exchangeRate;
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? ExchangeRate
        {
            get { return _exchangeRate; }
            set
            {
                _exchangeRate = value;
                this.RaisePropertyChanged("ExchangeRate");
            }
        }


        /// <summary>
        /// Query fills this from the stored header and DateClick sets it to the current time. Add
        /// does not include it in the request.
        /// </summary>
        private DateTime? _createDate;
        /// <summary>
        /// 账期
        /// </summary>
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.RaisePropertyChanged("CreateDate");
            }
        }

        // 0 未确认 1 已确认 2 已失效 3 校验中
        private int? _billingStatus;
        /// <summary>
        /// 0 未确认 1 已确认 2 已失效 3 校验中
        /// </summary>
        public int? BillingStatus
        {
            get { return _billingStatus; }
            set
            {
                _billingStatus = value;
                this.RaisePropertyChanged("BillingStatus");
            }
        }


        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// The grid's working table. Query and the AddDetails worker each replace it as a whole, so
        /// a reference to an earlier table sees none of the later rows.
        /// </summary>
        DataTable _dataTable;
        /// <summary>
        /// 表格数据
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

        /// <summary>
        /// Set to true just before the AddDetails worker starts, and back to false in the worker's
        /// completion handler on the UI thread.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { 
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");                
            }
        }

        /// <summary>
        /// Holds the text of DataTable.Compute's sum, not a number. Summing a table with no rows
        /// gives DBNull, whose text is empty, so after Delete removes every row this becomes empty
        /// text rather than 0.
        /// </summary>
        private string _totalFee = "0";
        /// <summary>
        /// 费用合计
        /// </summary>
        public string TotalFee
        {
            get { return _totalFee; }
            set
            {
                _totalFee = value;
                this.RaisePropertyChanged("TotalFee");
            }
        }
       
        /// <summary>
        /// The raw imported sheet returned by the details dialog. AddDetails converts its rows to
        /// SomeData before matching them.
        /// </summary>
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }            
        }
     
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

        #endregion

        private DataTable _data;
        private DataRowView _row;

        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            // 表格数据        
            DataTable = new DataTable();
            // Query always starts from a new table with this fixed column set, the same set
            // BillData mirrors. Every caller therefore gets the full schema even when nothing
            // loads; with no Id the result is an empty grid.
            DataTable.Columns.Add("IsSelected", typeof(Boolean));
            DataTable.Columns.Add("WAYBILL_NUM", typeof(String));
            DataTable.Columns.Add("TRANSFER_NUM", typeof(String));
            DataTable.Columns.Add("REFER_NUM", typeof(String));
            DataTable.Columns.Add("TELREBEX_NUM", typeof(String));
            DataTable.Columns.Add("WEIGHT", typeof(decimal));
            DataTable.Columns.Add("FEE", typeof(decimal));
            DataTable.Columns.Add("FORECAST_COST", typeof(decimal));//试算费用
            DataTable.Columns.Add("SERVICEPROVIDER_WEIGHT", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_COST", typeof(decimal));//运费
            DataTable.Columns.Add("SERVICEPROVIDER_FORECAST_COST", typeof(decimal));//服务商费用
            DataTable.Columns.Add("ORIGINAL_AMOUNT", typeof(decimal));//原币费用
            DataTable.Columns.Add("DIFF_WEIGHT", typeof(decimal));//重量差异
            DataTable.Columns.Add("DIFF_AMOUNT", typeof(decimal));//费用差异
            DataTable.Columns.Add("HINT_INFORMATION", typeof(string));//提示信息
            DataTable.Columns.Add("SERVICEPROVIDER_MEMO", typeof(string));
            DataTable.Columns.Add("MEMO", typeof(string));
            DataTable.Columns.Add("SERVICEPROVIDER_ID", typeof(Int64));//服务商ID
            DataTable.Columns.Add("ORDER_ID", typeof(Int64));//订单ID
            DataTable.Columns.Add("CLIENT_ID", typeof(int));//客户ID
            //核对结果，0：未完成核对；1：一致；2：不一致；
            DataTable.Columns.Add("COMPARISON_RESULT", typeof(int));

            // A null Id compares false here, like zero or a negative value. In those cases the new
            // empty table above stays in place and no header is read.
            if (Id > 0)
            {
                // 表头          
                string queryHead = @"
                                                select t.service_provider_id, 
                                                       t.bill_num,
                                                       t.create_date,
                                                       t.status,
                                                       t.memo,
                                                       t.currency,
                                                       t.exchange_rate
                                                  from t_service_provider_bill t
                                                 where t.id = ?";
                Dictionary<string, Object> dic = new Dictionary<string, object>();
                dic = DataRequest.QueryDictionary(queryHead, new object[] { Id }, true);
                // The header fields are copied only when the bill row returned a BILL_NUM.
                // Otherwise the current header values stay as they are.
                if (dic["BILL_NUM"] != null)
                {
                    BillNum = Converter.Convert<string>(dic["BILL_NUM"]);
                    ServiceProviderId = Converter.Convert<Int32?>(dic["SERVICE_PROVIDER_ID"]);
                    CreateDate = Converter.Convert<DateTime?>(dic["CREATE_DATE"]);
                    BillingStatus = Converter.Convert<Int32?>(dic["STATUS"]);
                    Memo = Converter.Convert<string>(dic["MEMO"]);
                    Currency = Converter.Convert<string>(dic["CURRENCY"]);//币制 


                    ExchangeRate = Converter.Convert<decimal?>(dic["EXCHANGE_RATE"]);//汇率                    
                }

                // nvl turns null weights and amounts into 0, so the numeric grid columns get
                // numbers for stored lines. Id is formatted into the SQL text as a number.
                string query = "select\r\n                                ID, \r\n                                BILL_ID, \r\n                                CLIENT_ID,\r\n                                WAYBILL_NUM, \r\n                                TRANSFER_NUM, \r\n                                TELREBEX_NUM, \r\n                                nvl(WEIGHT,0) as WEIGHT, \r\n                                nvl(AMOUNT,0) as AMOUNT, \r\n                                nvl(SERVICE_PROVIDER_WEIGHT,0) as SERVICE_PROVIDER_WEIGHT, \r\n                                nvl(SERVICE_PROVIDER_AMOUNT,0) as SERVICE_PROVIDER_AMOUNT, \r\n                                nvl(DIFF_WEIGHT,0) as DIFF_WEIGHT,\r\n                                nvl(DIFF_AMOUNT,0) as DIFF_AMOUNT, DESCRIPTION, \r\n                                                                      CREATE_USER,\r\n                                CREATE_DATE,\r\n                                MODIFY_USER, \r\n                                                                      MODIFY_DATE, \r\n                                STATUS, MEMO\r\n                        from T_SERVICE_PROVIDER_BILL_ITEM  where bill_id ={0}";
                query = string.Format(query, Id);
                // The result has an IsSelected column, and its value is copied straight into each
                // grid row.
                DataTable dt = DataRequest.Query(query, DataColumnUtils.IsSelectedDefaultFalse, true);
                if (dt != null && dt.Rows.Count > 0)
                {
                    
                    foreach (DataRow r in dt.Rows)
                    {
                        // Only the columns a stored line carries are filled, and the stored AMOUNT
                        // becomes FEE. Columns such as REFER_NUM, the trial costs,
                        // ORIGINAL_AMOUNT, the ids and COMPARISON_RESULT stay DBNull on reloaded
                        // lines.
                        DataRow newRow = DataTable.NewRow();
                        newRow["IsSelected"] = r["IsSelected"];
                        newRow["WAYBILL_NUM"] = Converter.Convert<string>(r["WAYBILL_NUM"]);
                        newRow["TRANSFER_NUM"] =  Converter.Convert<string>(r["TRANSFER_NUM"]);
                        newRow["TELREBEX_NUM"] = Converter.Convert<string>(r["TELREBEX_NUM"]);
                        newRow["WEIGHT"] = Converter.Convert<decimal>(r["WEIGHT"] == null ? 0 : r["WEIGHT"]);
                        newRow["FEE"] = Converter.Convert<decimal>(r["AMOUNT"] == null ? 0 : r["AMOUNT"]);                       
                        newRow["SERVICEPROVIDER_WEIGHT"] = Converter.Convert<decimal>(r["SERVICE_PROVIDER_WEIGHT"] == null ? 0 : r["SERVICE_PROVIDER_WEIGHT"]);
                        newRow["SERVICEPROVIDER_COST"] = Converter.Convert<decimal>(r["SERVICE_PROVIDER_AMOUNT"] == null ? 0 : r["SERVICE_PROVIDER_AMOUNT"]);
                        newRow["DIFF_WEIGHT"] = Converter.Convert<decimal>(r["DIFF_WEIGHT"] == null ? 0 : r["DIFF_WEIGHT"]);
                        newRow["DIFF_AMOUNT"] = Converter.Convert<decimal>(r["DIFF_AMOUNT"] == null ? 0 : r["DIFF_AMOUNT"]);
                        newRow["SERVICEPROVIDER_MEMO"] =Converter.Convert<string>( r["DESCRIPTION"]);
                        newRow["MEMO"] =Converter.Convert<string>(r["MEMO"]);                     
                        DataTable.Rows.Add(newRow);
                    }
                }            
                // The filter text "true" selects every row. Column names in DataTable expressions
                // match without regard to case, so this sums SERVICEPROVIDER_COST.
                TotalFee = DataTable.Compute("sum(serviceprovider_cost)", "true").ToString();
            }
        }

        /// <summary>
        /// 新增账单明细
        /// </summary>
        private void AddDetails()
        {
            try
            {
                string hint = "";
                // Checked before the dialog opens, because every matched line copies
                // ServiceProviderId.
                if (ServiceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.Alert.Select", "Lang.ServiceProvider"));
                    return;
                }
                ServiceProviderBillingDetailsWindow win = new ServiceProviderBillingDetailsWindow();

                // Only a dialog closed with a true result is processed. Its view model supplies
                // the imported rows, the currency and the exchange rate.
                if (win.ShowDialog() == true)
                {
                    ServiceProviderBillingDetailsViewModel vm = win.DataContext as ServiceProviderBillingDetailsViewModel;
                    Data = vm.DataTable;
                    ExchangeRate = vm.ExchangeRate;
                    Currency = vm.Currency;
                    // A missing or empty sheet stops here, and the grid is left unchanged.
                    if (Data != null && Data.Rows.Count > 0)
                    {
                        // Query runs first, so the grid shows the stored lines or an empty schema
                        // while the worker runs. The worker's table then replaces DataTable as a
                        // whole, so the reloaded lines are not combined with the new ones.
                        Query();
                        //数据源转换成List集合
                        List<SomeData> list = Data.DataTableToList<SomeData>();
                        // SaveList gathers the results of all parallel iterations. It also serves
                        // as the lock object for both itself and hint.
                        List<BillData> SaveList = new List<BillData>();
                        IsLoading = true;
                        //多线程
                        BackgroundWorker backgroundWorker = new BackgroundWorker();
                        backgroundWorker.DoWork += (sender, e) =>
                        {
                            var starttime = DateTime.Now;
                            // Up to 1000 lines may be processed at once, and each one makes one or
                            // two blocking database calls.
                            var paralleloptions = new ParallelOptions()
                            {
                                MaxDegreeOfParallelism = 1000
                            };
                            // Each imported line is handled on its own. An exception in one line
                            // is caught below and added to hint rather than stopping the loop.
                            // Lines finish in any order, so SaveList, and with it the grid, need
                            // not follow the sheet's order.
                            Parallel.ForEach(list, paralleloptions, (item, ParallelLoopState) =>
                            {
                                try
                                {

                                    BillData model = new BillData();
                                    model.IsSelected = false;
                                    //服务商ID
                                    model.SERVICEPROVIDER_ID = ServiceProviderId;
                                    //服务商重量
                                    decimal? servicePvderWeight = Converter.Convert<decimal?>(item.SERVICEPROVIDER_WEIGHT);
                                    //运费  
                                    decimal? servicePrderCost = Converter.Convert<decimal?>(item.SERVICEPROVIDER_COST);
                                    model.SERVICEPROVIDER_WEIGHT = servicePvderWeight;
                                    // Example: a cost of 12.5 at a rate of 7.1 gives 88.75 in
                                    // SERVICEPROVIDER_COST, while ORIGINAL_AMOUNT keeps 12.5.
                                    // Math.Round defaults to banker's rounding, so 0.125 becomes
                                    // 0.12.
                                    model.SERVICEPROVIDER_COST = Math.Round(Converter.Convert<decimal>(servicePrderCost * ExchangeRate), 2);
                                    //原币费用
                                    model.ORIGINAL_AMOUNT = Math.Round(Converter.Convert<decimal>(servicePrderCost), 2);
                                    model.SERVICEPROVIDER_MEMO = Converter.Convert<string>(item.SERVICEPROVIDER_MEMO);
                                    model.MEMO = Converter.Convert<string>(item.MEMO);
                                    Dictionary<string, object> dico = new Dictionary<string, object>();
                                    
                                    //运费单号为null或者为空  提示：XXX运单号不存在
                                    if (item.SERVICEPROVIDER_NUMBER == null || item.SERVICEPROVIDER_NUMBER == "")
                                    {
                                        // A blank number still produces a model. dico stays the
                                        // empty dictionary created above, so the else branch below
                                        // sets TRANSFER_NUM to empty text, and the line is saved
                                        // carrying this hint.
                                        model.HINT_INFORMATION = Language.Get("Lang.Alert.NotExist", "Lang.ServiceProviderNumber");
                                    }
                                    else
                                    {
                                        //根据匹配字段方式，关联订单查询数据
                                        string searchField = "";
                                        // MatchingMethod chooses the T_ORDER column to match on: 0
                                        // waybill, 1 tracking, 2 reference, 3 TELREBEX; any other
                                        // value, including null, falls back to reference.
                                        if (MatchingMethod == 0)
                                        {
                                            searchField = "T.WAYBILL_NUM";
                                        }
                                        else if (MatchingMethod == 1)
                                        {
                                            //追踪号就是过仓单号
                                            searchField = "T.TRACKING_NUM";
                                        }
                                        else if (MatchingMethod == 2)
                                        {
                                            searchField = "T.REFER_NUM";
                                        }
                                        else if (MatchingMethod == 3)
                                        {
                                            searchField = "T.TELREBEX_NUM";
                                        }
                                        else
                                        {
                                            searchField = "T.REFER_NUM";
                                        }
                                        //从订单里查询数据
                                        string balanceQ = string.Format(@"
                                        SELECT
                                           T.ID AS ORDER_ID,
                                             T.WAYBILL_NUM,
                                            T.TRACKING_NUM AS TRANSFER_NUM,
                                            T.TELREBEX_NUM,
                                            T.TOTAL_AMOUNT,
                                            T.ACTUAL_WEIGHT as weight,
                                            T.CLIENT_ID,
                                            T.REFER_NUM
                                            FROM T_ORDER T
                                            WHERE {0} = ?", searchField);

                                        // searchField can only be one of the fixed column names
                                        // chosen above, while the trimmed number is passed as a
                                        // parameter. The query returns the order's TRACKING_NUM as
                                        // TRANSFER_NUM and ACTUAL_WEIGHT as WEIGHT.
                                        dico = DataRequest.QueryDictionary(balanceQ, new object[] { item.SERVICEPROVIDER_NUMBER.ToString().Trim() }, true);
                                        // When no order matches, the line is dropped: the return
                                        // below leaves this iteration before the model is added,
                                        // and only hint records it.
                                        if (dico["WAYBILL_NUM"] == null)
                                        {
                                            // hint is a captured string shared by all
                                            // iterations; += is not atomic, so every append takes
                                            // the SaveList lock.
                                            lock (SaveList)
                                            {
                                                hint += (item.SERVICEPROVIDER_NUMBER.ToString().Trim()) + Language.Get("Lang.Alert.NotExist", "Lang.ServiceProviderNumber") + "\r\n";
                                            }
                                            return;
                                        }
                                        //判断关联系的运单号有没有生成服务商账单
                                        string sql = @"SELECT b.* FROM t_service_provider_bill b,
                                                                                        t_service_provider_bill_item i 
                                                                                        where b.id = i.bill_id 
                                                                                        and (i.waybill_num = ? or i.TRANSFER_NUM = ?) ";
                                        // The same trimmed number is checked against both
                                        // WAYBILL_NUM and TRANSFER_NUM across the lines of every
                                        // stored bill, with no filter on Id.
                                        string serviceProviderNumber = item.SERVICEPROVIDER_NUMBER.Trim();
                                        var dik = new Dictionary<string, object>();
                                        dik = DataRequest.QueryDictionary(sql, new object[] { serviceProviderNumber, serviceProviderNumber }, true);
                                        // A number that already appears on a stored bill only adds
                                        // a warning. Unlike a missing order, the line is still
                                        // matched and added to SaveList.
                                        if (dik.Count > 0 && dik["BILL_NUM"] != null)
                                        {
                                            lock (SaveList)
                                            {
                                                hint += item.SERVICEPROVIDER_NUMBER.ToString() + Language.Get("Lang.ServiceBillExists") + ":" + dik["BILL_NUM"].ToString().Trim() + Language.Get("Lang.DeleteIfNecessary") + "\r\n";
                                            }
                                        }

                                    }
                                    //订单主表不为空
                                    if (dico != null && dico.Count > 0)
                                    {
                                        try
                                        {
                                            // A null id is replaced by 0 before conversion, so a
                                            // matched line never carries a null ORDER_ID or
                                            // CLIENT_ID.
                                            model.ORDER_ID = Converter.Convert<Int32?>(dico["ORDER_ID"] == null ? 0 : dico["ORDER_ID"]);
                                            model.CLIENT_ID = Converter.Convert<Int32?>(dico["CLIENT_ID"] == null ? 0 : dico["CLIENT_ID"]);
                                            model.WAYBILL_NUM = Converter.Convert<string>(dico["WAYBILL_NUM"]);
                                            model.TRANSFER_NUM = Converter.Convert<string>(dico["TRANSFER_NUM"]);
                                            model.REFER_NUM = Converter.Convert<string>(dico["REFER_NUM"]);
                                            model.TELREBEX_NUM = Converter.Convert<string>(dico["TELREBEX_NUM"]);
                                            decimal? weight = Converter.Convert<decimal?>(dico["WEIGHT"] == null ? 0 : dico["WEIGHT"]);
                                            decimal? fee = Converter.Convert<decimal?>(dico["TOTAL_AMOUNT"] == null ? 0 : dico["TOTAL_AMOUNT"]);
                                            model.WEIGHT = weight;
                                            model.FEE = fee;
                                            // Carrier weight minus order weight, as Add sends it.
                                            model.DIFF_WEIGHT = servicePvderWeight - weight;
                                            // Every matched line starts at 0. CostTrial later
                                            // changes it to 1 or 2.
                                            model.COMPARISON_RESULT = 0;
                                        }
                                        catch (Exception)
                                        {
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        model.TRANSFER_NUM = item.SERVICEPROVIDER_NUMBER == null ? "" : item.SERVICEPROVIDER_NUMBER.ToString();
                                    }
                                    // Each finished model is added under the lock because List<T>
                                    // is not safe for concurrent writers.
                                    lock (SaveList)
                                    {
                                        SaveList.Add(model);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure is reported for its line with the number and the
                                    // exception message, and that line's model is not added.
                                    lock (SaveList)
                                    {
                                        hint += item.SERVICEPROVIDER_NUMBER + ": " + ex.Message + "\r\n";
                                    }
                                }
                            });
                            // This table becomes DataTable on the UI thread, and its columns
                            // follow BillData's properties.
                            e.Result = SaveList.ToDataTableTow<BillData>();


                        };
                        backgroundWorker.RunWorkerCompleted += (sender, e) =>
                        {
                            // All warnings appear together in one modal window before the grid is
                            // replaced.
                            if (!string.IsNullOrEmpty(hint))
                            {
                                new TextWindow() { Text = hint }.ShowDialog();
                            }
                            DataTable = e.Result as DataTable;
                            // TotalFee is recomputed only when rows came back. An empty result
                            // keeps the previous total even though the grid is now empty.
                            if (DataTable != null && DataTable.Rows.Count > 0)
                            {
                                TotalFee = DataTable.Compute("sum(SERVICEPROVIDER_COST)", "true").ToString();
                            }
                            IsLoading = false;
                        };
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="win">window</param>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Checks the header and then each line, and builds one JSON request holding the header,
        /// the totals and a list of line objects. The window closes with a true result only when
        /// the server reports success. Every failed check shows a message and returns without
        /// posting.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
                if (DataTable == null || DataTable.Rows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Data") + Language.Get("Lang.IsRequired"));
                    return;
                }

                if (ServiceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.ServiceProvider") + Language.Get("Lang.IsRequired"));
                    return;
                }

                if (string.IsNullOrEmpty(BillNum))
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.BillName") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (string.IsNullOrEmpty(Currency))
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.Currency") + Language.Get("Lang.IsRequired"));
                    return;
                }
                // Zero passes this check; only a null or negative rate is rejected.
                if (ExchangeRate == null || ExchangeRate < 0)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.ExchangeRate") + Language.Get("Lang.IsRequired"));
                    return;
                }

                //账单状态
                if (BillingStatus == null)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.BillingStatus") + Language.Get("Lang.IsRequired"));
                    return;
                }
                //表头
                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                // Id may be null and is sent as it is. orderCount is the number of grid rows,
                // whether or not each row matched an order.
                dicParam.Add("id", Id);
                dicParam.Add("serviceProviderId", ServiceProviderId);
                dicParam.Add("billNum", BillNum);
                dicParam.Add("currency", Currency);
                dicParam.Add("exchangeRate", ExchangeRate);
                dicParam.Add("status", BillingStatus);
                dicParam.Add("memo", Memo);
                dicParam.Add("orderCount", DataTable.Rows.Count);

                //数据
                List<object> items = new List<object>();

                // totalCost sums the converted SERVICEPROVIDER_COST values, and originalCostTotal
                // sums ORIGINAL_AMOUNT in the bill's own currency.
                decimal? totalCost = 0m;
                decimal? originalCostTotal = 0m;
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    DataRow row = DataTable.Rows[i];

                    string waybillNum = Converter.Convert<string>(row["WAYBILL_NUM"] == null ? "" : row["WAYBILL_NUM"]);
                    string trackingNum = Converter.Convert<string>(row["TRANSFER_NUM"] == null ? "" : row["TRANSFER_NUM"]);
                    string telrebexNum = Converter.Convert<string>(row["TELREBEX_NUM"] == null ? "" : row["TELREBEX_NUM"]);
                    //(服务商)重量
                    decimal serviceProviderWeight = Converter.Convert<decimal>(row["SERVICEPROVIDER_WEIGHT"] == null ? 0 : row["SERVICEPROVIDER_WEIGHT"]);
                    //(服务商)运费
                    decimal serviceProviderCost = Converter.Convert<decimal>(row["SERVICEPROVIDER_COST"] == null ? 0 : row["SERVICEPROVIDER_COST"]);
                    originalCostTotal = originalCostTotal + Converter.Convert<decimal?>(row["ORIGINAL_AMOUNT"] == null ? 0 : row["ORIGINAL_AMOUNT"]);


                    // A single negative cost cancels the whole save, even after earlier rows were
                    // already processed, and nothing is posted.
                    if (serviceProviderCost < decimal.Zero)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.CostOfServiceProviders") + Language.Get("Lang.IsRequired"));
                        return;
                    }
                    //运单重量
                    decimal? weight = Converter.Convert<decimal?>(row["WEIGHT"] == null ? 0 : row["WEIGHT"]);
                    //运单费用
                    decimal? fee = Converter.Convert<decimal?>(row["FEE"] == null ? 0 : row["FEE"]);

                    int? ClientId = Converter.Convert<int?>(row["CLIENT_ID"] == null ? null : row["CLIENT_ID"]);

                    // Example: a row with weight 2.0, fee 30, carrier weight 2.5 and cost 28 is
                    // sent with diffWeight 0.5 and diffAmount -2, and it adds 28 to the amount
                    // total.
                    totalCost = totalCost + serviceProviderCost;
                    items.Add(new
                    {
                        clientId = ClientId,
                        waybillNum = waybillNum,
                        transferNum = trackingNum,
                        telrebexNum = telrebexNum,
                        weight = weight,
                        amount = fee,
                        serviceProviderWeight = serviceProviderWeight,
                        serviceProviderAmount = serviceProviderCost,
                        diffWeight = serviceProviderWeight - weight,
                        diffAmount = serviceProviderCost - fee,
                        memo = Converter.Convert<string>(row["SERVICEPROVIDER_MEMO"] == null ? null : row["SERVICEPROVIDER_MEMO"]),
                        description = Converter.Convert<string>(row["MEMO"] == null ? null : row["MEMO"])
                    });
                }
                dicParam.Add("originalAmount", originalCostTotal);
                dicParam.Add("amount", totalCost);
                dicParam.Add("itemsList", items);

                // Newtonsoft writes the dictionary keys and the anonymous objects' property names
                // exactly as spelled here, and these names form the request body.
                string json = JsonConvert.SerializeObject(dicParam);
                //5分钟
                Common.Result<int?> res = DataRequest.Post<int?>("/serviceProviderBill/add", json, 5 * 1000 * 60);
                if (res.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog closes the window
                    // and returns true to whoever opened it.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + ":" + res.Message);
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
        private void Export()
        {
            try
            {
                // Only a missing table, or a table with no columns, is refused. A table with
                // columns but no rows still opens the export window.
                if (DataTable == null || DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }
                List<ExcelGridTextColumn> ColumnSourceList = new List<ExcelGridTextColumn>();
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRANSFER_NUM"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.Receipt"), "FEE"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.TryCalc"), "FORECAST_COST"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderWeight"), "SERVICEPROVIDER_WEIGHT"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.TryCalc"), "SERVICEPROVIDER_FORECAST_COST"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.ActualCosts"), "SERVICEPROVIDER_COST"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffWeight"), "DIFF_WEIGHT"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffAmount"), "DIFF_AMOUNT"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                ColumnSourceList.Add(new ExcelGridTextColumn(Language.Get("Lang.HintInformation"), "HINT_INFORMATION"));
                // The export window opens without blocking and receives the live DataTable itself,
                // not a copy.
                ExportWindow win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = DataTable;
                (win.DataContext as ExportViewModel).Columns = ColumnSourceList;
                (win.DataContext as ExportViewModel).Name = Language.Get("Lang.BillDetail");
                win.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 删除明细
        /// </summary>
        private void Delete()
        {
            try
            {
                // A null table is refused. The selected rows are collected into a list first,
                // because removing rows while enumerating Rows would throw.
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }            
                    //删除在dt内已选择的数据
                    foreach (DataRow dr in DataTable.AsEnumerable().Where<DataRow>(i => bool.Parse(i["IsSelected"].ToString())).ToList<DataRow>())
                    {
                        DataTable.Rows.Remove(dr);
                    }
                    // After every row is deleted the sum is DBNull, so TotalFee becomes empty
                    // text.
                    TotalFee = DataTable.Compute("sum(serviceprovider_cost)", "true").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 对账日期更改
        /// </summary>
        private void DateClick()
        {
            // Uses this machine's local clock.
            CreateDate = DateTime.Now;
        }

        private void Setting()
        {
            // Opens the settings window modally and ignores its result.
            ServiceProviderBillSettingWindow win = new ServiceProviderBillSettingWindow();
            win.ShowDialog();
        }

        /// <summary>
        /// 成本试算
        /// 试算后提示：发送完成（结果在列表的提示信息查看）
        /// </summary>

        #region 成本试算
        private void CostTrial()
        {
            // The selected rows are gathered on the UI thread before any worker starts. A missing
            // table gives null here and shows the same message as an empty selection.
            List<DataRow> dataRowsList = DataTable?.AsEnumerable().Where<DataRow>(i => bool.Parse(i["IsSelected"].ToString())).ToList();

            if (dataRowsList == null || dataRowsList.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }


            try
            {
                // A separate thread does the waiting, so the UI thread returns at once. The toast
                // below therefore appears when sending starts, not when the results arrive.
                Thread thr = new Thread(() =>
                {
                    // These calls change the limits of the whole process's thread pool, not just
                    // this job. SetMaxThreads returns false and changes nothing when the value is
                    // below the processor count.
                    ThreadPool.SetMinThreads(1, 1);
                    ThreadPool.SetMaxThreads(3, 3);
                    // The count starts at one per selected row. Each work item signals in its
                    // finally block whatever happens, so Wait below returns only after every row
                    // is finished.
                    CountdownEvent handler = new CountdownEvent(dataRowsList.Count);
                    foreach (DataRow item in dataRowsList)
                    {
                        var waybillNum = Converter.Convert<string>(item["WAYBILL_NUM"]);
                        ThreadPool.QueueUserWorkItem((state) =>
                        {
                            try
                            {
                                // Only the waybill number and the carrier weight are sent; the
                                // server replies with the trial costs.
                                var parameter = new
                                {
                                    waybillNum = Converter.Convert<string>(item["WAYBILL_NUM"]),
                                    weight = Converter.Convert<decimal?>(item["SERVICEPROVIDER_WEIGHT"])
                                };
                                try
                                {
                                    string param = JsonConvert.SerializeObject(parameter);
                                    Result<Dictionary<string, object>> res = DataRequest.Post<Dictionary<string, object>>("/serviceProviderBill/calculateCost", param, 5 * 1000 * 60);
                                    if (res.Status == "success")
                                    {
                                        // Worker threads hand row writes to the UI thread, which
                                        // owns the bound DataTable, so the cost, difference and
                                        // result columns of a row are written there.
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            // Example: SERVICEPROVIDER_COST 100 and a forecastCost
                                            // of 97.5 give DIFF_AMOUNT 2.5.
                                            item["FORECAST_COST"] = Converter.Convert<decimal?>(res.Data["forecastCost"]);
                                            item["SERVICEPROVIDER_FORECAST_COST"] = Converter.Convert<decimal?>(res.Data["serviceProviderCost"]);
                                            item["DIFF_AMOUNT"] = Converter.Convert<decimal?>(item["SERVICEPROVIDER_COST"]) - Converter.Convert<decimal?>(item["FORECAST_COST"]);

                                            // Success path marks a line as matching (1) only when
                                            // DIFF_WEIGHT and DIFF_AMOUNT lie within the configured
                                            // WeightError and CostError; any other value,
                                            // or a null on either side, gives 2 (not matching).
                                            if (Math.Abs(Converter.Convert<decimal?>(item["DIFF_WEIGHT"]) ?? decimal.MaxValue) <= SettingValue.WeightError && Math.Abs(Converter.Convert<decimal?>(item["DIFF_AMOUNT"]) ?? decimal.MaxValue) <= SettingValue.CostError)
                                            {
                                                // Example: with WeightError 0.5 and CostError 3,
                                                // DIFF_WEIGHT -0.3 and DIFF_AMOUNT 2.5 give 1, while
                                                // DIFF_AMOUNT 3.2 gives 2.
                                                item["COMPARISON_RESULT"] = 1;
                                            }
                                            else
                                            {
                                                item["COMPARISON_RESULT"] = 2;
                                            }

                                            item["HINT_INFORMATION"] = Language.Get("Lang.RunSuccess");
                                        }));
                                        // This return skips the failure branch below, and the
                                        // finally block still signals.
                                        return;
                                    }
                                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                    {
                                        decimal? diffAmount = Converter.Convert<decimal?>(item["SERVICEPROVIDER_COST"]) - Converter.Convert<decimal?>(item["FORECAST_COST"]);
                                        // Failure path: DIFF_AMOUNT becomes the difference
                                        // already computable from the row,
                                        // and 0 when either cost is null.
                                        item["DIFF_AMOUNT"] = diffAmount.HasValue ? diffAmount.Value : 0;

                                        if (!(SettingValue.WeightError > Converter.Convert<decimal?>(item["DIFF_WEIGHT"])) && !(SettingValue.CostError > Converter.Convert<decimal?>(item["DIFF_AMOUNT"])))
                                        {
                                            item["COMPARISON_RESULT"] = 1;
                                        }
                                        else
                                        {
                                            item["COMPARISON_RESULT"] = 2;
                                        }

                                        // The server's message is appended after the failure text
                                        // in the row, and Export also writes that column out.
                                        item["HINT_INFORMATION"] = Language.Get("Lang.RunFailed") + res.Message;
                                    }));
                                }
                                catch (Exception ex)
                                {                                    
                                    // Exceptions from posting, or rethrown by Dispatcher.Invoke
                                    // from the row writes, arrive here on a pool thread. Each one
                                    // opens its own message box.
                                    MessageBox.Show(ex.Message);
                                    return;
                                }
                            }
                            catch
                            {
                                return;
                            }
                            finally
                            {
                                handler.Signal();
                            }
                        }, waybillNum);
                    }
                    // Blocks only this separate thread. Nothing runs after the wait, so each row's
                    // HINT_INFORMATION is the only sign that a row has finished.
                    handler.Wait();
                });
                thr.Start();
                Toast.Show(Language.Get("Lang.SendCompleted"));
            }
            catch (Exception ex)
            {
                // Covers only creating and starting the thread; errors raised inside the thread
                // never reach this catch.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }

    /// <summary>
    /// One line of the imported bill sheet (ServiceProviderBillingDetailsViewModel.DataTable),
    /// read by DataTableToList; the values stay text and are converted where they are used.
    /// </summary>
    internal class SomeData
    {
        /// <summary>
        /// Trimmed before matching against the T_ORDER column that MatchingMethod selects. A null
        /// or empty value skips the lookup.
        /// </summary>
        public string SERVICEPROVIDER_NUMBER { get; set; }
        public string SERVICEPROVIDER_WEIGHT { get; set; }
        public string SERVICEPROVIDER_COST { get; set; }
        public string SERVICEPROVIDER_MEMO { get; set; }
        public string MEMO { get; set; }
    }

    /// <summary>
    /// One matched bill line; ToDataTableTow makes the grid's table from these, so the
    /// properties are the columns Query builds, in its order.
    /// </summary>
    internal class BillData
    {
        /// <summary>
        /// Starts false on every matched line, so nothing is preselected for Delete or CostTrial.
        /// </summary>
        public bool IsSelected { get; set; }
        public string WAYBILL_NUM { get; set; }
        public string TRANSFER_NUM { get; set; }
        public string REFER_NUM { get; set; }
        public string TELREBEX_NUM { get; set; }
        public decimal? WEIGHT { get; set; }
        public decimal? FEE { get; set; }
        public decimal? FORECAST_COST { get; set; }
        public decimal? SERVICEPROVIDER_WEIGHT { get; set; }
        /// <summary>
        /// Not nullable, unlike most other money columns, so every line carries a number here: the
        /// rounded converted cost.
        /// </summary>
        public decimal SERVICEPROVIDER_COST { get; set; }
        public decimal? SERVICEPROVIDER_FORECAST_COST { get; set; }
        /// <summary>
        /// Also not nullable; it holds the rounded cost in the bill's own currency, and Add sums it
        /// into originalAmount.
        /// </summary>
        public decimal ORIGINAL_AMOUNT { get; set; }
        public decimal? DIFF_WEIGHT { get; set; }
        public decimal? DIFF_AMOUNT { get; set; }
        public string HINT_INFORMATION { get; set; }
        public string SERVICEPROVIDER_MEMO { get; set; }
        public string MEMO { get; set; }
        public int? SERVICEPROVIDER_ID { get; set; }
        public int? ORDER_ID { get; set; }
        public int? CLIENT_ID { get; set; }
        /// <summary>
        /// 0 after matching and 1 or 2 after a trial. It stays null for a line that found no order.
        /// </summary>
        public int? COMPARISON_RESULT { get; set; }
    }
}
