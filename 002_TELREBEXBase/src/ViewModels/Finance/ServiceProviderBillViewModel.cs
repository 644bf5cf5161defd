/*
 * Drives a WPF screen that lists service-provider bills. It builds a parameterized SQL query from
 * the filter properties and loads the result on a BackgroundWorker into a DataTable bound to the
 * grid. Count, fee and weight totals are kept in step with the rows shown. Selection is read from
 * an IsSelected column on each row, which the pay-status, delete, remove and keep actions share.
 * Server changes are posted as JSON and followed by a full reload with Query("1"), while an edit
 * made through the import dialog refreshes only the edited row via UpdateRow.
 */
using Common;
using Common.Export;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using TELREBEX.Base.Utils;
using TELREBEX.Base.ViewModels;
using TELREBEX.Base.Views;
using TELREBEX.Base.Views.Finance;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
 using System.Data;
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;
using System.Globalization;

namespace TELREBEX.Base.ViewModels.Finance
{
    class ServiceProviderBillViewModel : NotificationObject
    {
        #region 命令
        /// <summary>
        /// Takes the load mode as its parameter: "1" replaces the grid's rows and "2" appends to
        /// them, as handled in Query.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand AddCommand{get;private set;}
        public DelegateCommand ImportCommand{get;private set;}
        public DelegateCommand ExportCommand{get;private set;}
        /// <summary>
        /// Takes "Pay" or "NoPay" from the view, which ManualModStatus maps to payment status 1 or
        /// 0.
        /// </summary>
        public DelegateCommand<string> ManualModStatusCommand { get; private set; }
        public DelegateCommand UpdateCommand{get;private set;}
        public DelegateCommand DeleteCommand{get;private set;}

        /// <summary>
        /// Remove and keep act only on the local DataTable; neither sends anything to the server,
        /// so the removed bills return on the next query.
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        #endregion

        #region 查询数据属性
        private string _selectionFormat;
        public string SelectionFormat
        {
            get => _selectionFormat;
            set{
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        private int _pageCount = 5000;
        public int PageCount
        {
            get => _pageCount;
            set{_pageCount = value;this.RaisePropertyChanged("PageCount");}
        }
        /// <summary>
        /// Free text of one or more numbers separated by whitespace; Query splits it into terms and
        /// matches each term as a substring.
        /// </summary>
        public string _number;
        public string Number
        {
            get => _number;
            set{_number = value;this.RaisePropertyChanged("Number");}
        }
        private int _numberType;
        public int NumberType
        {
            get => _numberType;
            set{_numberType = value;this.RaisePropertyChanged("NumberType");}
        }
        /// <summary>
        /// Row count of the table as last loaded, removed from or kept; it is set only where the
        /// fee and weight totals are recomputed.
        /// </summary>
        private int _totalCount;
        public int TotalCount
        {
            get => _totalCount;
            set{_totalCount = value;this.RaisePropertyChanged("TotalCount");}
        }
        /// <summary>
        /// Holds the ToString of DataTable.Compute's sum over the amount column, so it is text
        /// rather than a number.
        /// </summary>
        private string _totalFee = "0";
        public string TotalFee
        {
            get => _totalFee;
            set{_totalFee = value;this.RaisePropertyChanged("TotalFee");}
        }
        private string _totalWeight = "0";
        public string TotalWeight
        {
            get => _totalWeight;
            set{_totalWeight = value;this.RaisePropertyChanged("TotalWeight");}
        }        
        /// <summary>
        /// Set true when the background query starts and false when it completes, whether or not
        /// rows came back.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set{_isLoading = value;this.RaisePropertyChanged("IsLoading");}
        }
        /// <summary>
        /// Grid source; assigning a new table (Query type "1", KeepSelectedItem) raises change
        /// notification, while rows added or removed in place do not pass through this setter.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get => _dataTable;
            set{_dataTable = value;this.RaisePropertyChanged("DataTable");}
        }
        /// <summary>
        /// BeginDate and EndDate bound trunc(spb.create_date), so both end days are included whole;
        /// either may be null to leave that side of the range open.
        /// </summary>
        private DateTime? _beginDate;
        public DateTime? BeginDate
        {
            get => _beginDate;
            set {
                _beginDate = value;
                this.RaisePropertyChanged("BeginDate");
            }
        }
        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get => _endDate;
            set{
                _endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }
        /// <summary>
        /// Matched as a substring of the bill number.
        /// </summary>
        private string _billNum;
        public string BillNum
        {
            get => _billNum;
            set{
                _billNum = value;
                this.RaisePropertyChanged("BillNum");
            }
        }
        /// <summary>
        /// When set, restricts results to one provider by exact id.
        /// </summary>
        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get => _serviceProviderId;
            set{
                _serviceProviderId = value;
                this.RaisePropertyChanged("ServiceProviderId");
            }
        }
        private string _waybillNumber;
        public string WaybillNumber
        {
            get => _waybillNumber;
            set{
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }
        private string _transportNumber;
        public string TransportNumber
        {
            get => _transportNumber;
            set{
                _transportNumber = value;
                this.RaisePropertyChanged("TransportNumber");
            }
        }
        #endregion

        #region DataTable绑定属性
        /// <summary>
        /// Grid's current row; Update reads its ID column to choose the bill to edit.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get => _row;
            set{_row = value;this.RaisePropertyChanged("Row");}
        }

        /// <summary>
        /// Set to Visible in the constructor and not changed anywhere else in this class.
        /// </summary>
        private Visibility _menuVisible;
        public Visibility MenuVisible
        {
            get => _menuVisible;
            set{
                _menuVisible = value;
                this.RaisePropertyChanged("MenuVisible");
            }
        }
        #endregion

        /// <summary>
        /// Only wires the commands to their methods; nothing is loaded until QueryCommand runs.
        /// </summary>
        public ServiceProviderBillViewModel()
        {
            this.MenuVisible = Visibility.Visible;

            this.AddCommand  = new DelegateCommand(Add);
            this.QueryCommand = new DelegateCommand<string>(Query);
            this.UpdateCommand = new DelegateCommand(Update);
            this.DeleteCommand = new DelegateCommand(Delete);

            this.ImportCommand = new DelegateCommand(ImportWindow);
            this.ExportCommand = new DelegateCommand(Export);

            this.ManualModStatusCommand = new DelegateCommand<string>(ManualModStatus);

            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
        }

        /// <summary>
        /// 账单状态操作
        /// </summary>
        private void ManualModStatus(string aOperType)
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Selected rows are those whose IsSelected cell parses as true; bool.Parse throws
                // on any other text, and the catch below rethrows it.
                List<string> lists = DataTable.AsEnumerable()
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString()).ToList();
                if (lists.Count > 0)
                {
                    // The confirmation text names the action: "Pay" picks Lang.ManualModStatus and
                    // any other value picks Lang.ManualModStatusNoPay.
                    if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", aOperType == "Pay" ? "Lang.ManualModStatus" : "Lang.ManualModStatusNoPay"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<int> idList = new List<int>();
                        foreach (var list in lists)
                        {
                            idList.Add(int.Parse(list.ToString()));
                        }

                        // status starts at 0, so every operation other than "Pay" sends 0; for
                        // example "NoPay" with rows 12 and 15 selected sends ids [12,15] with
                        // paymentStatus 0.
                        int status = 0;
                        if (aOperType.Equals("NoPay"))
                        {
                            status = 0;
                        }

                        if (aOperType.Equals("Pay"))
                        {
                            status = 1;
                        }
                        // bh serializes as {"ids":[...],"paymentStatus":n}, the property names
                        // coming from its JsonProperty attributes.
                        bh<List<int>, int> request = new bh<List<int>, int>(idList, status);
                        string json = JsonConvert.SerializeObject(request);
                        var result = DataRequest.Post<int?>("/serviceProviderBill/update", json, 300000);
                        // Only a Status of "success" counts; any other status shows the server's
                        // Message and leaves the grid as it was.
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.UpdateSuccess"));
                            // Reloads the whole list so the grid shows the new payment_status
                            // values.
                            Query("1");
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception e)
            {
                // Unlike the other handlers, this one writes the exception to the console and
                // rethrows it to the command's caller instead of showing a message box.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Drops the selected rows from the grid only, then recomputes the totals over what is
        /// left.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // ToList materializes the selection before the loop, because removing rows while
                // still enumerating the table would invalidate the enumeration.
                foreach (DataRow dataRow in DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataTable.Rows.Remove(dataRow);
                }
                
                // The "true" filter makes Compute include every row; when no rows are left the
                // sums are DBNull, so TotalFee and TotalWeight become empty strings.
                this.TotalCount = DataTable.Rows.Count;
                this.TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                this.TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Narrows the grid to the selected rows by building a new table, so the DataTable setter
        /// raises its notification and the grid rebinds.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                List<DataRow> dataRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                var dataTable = new DataTable();
                // Clone copies the columns and constraints but no rows, so each old row's
                // ItemArray fits the new table column for column.
                dataTable = DataTable.Clone();
                foreach (var dataRow in dataRows)
                {
                    dataTable.Rows.Add(dataRow.ItemArray);
                }

                DataTable = dataTable;
                
                // With nothing selected the new table is empty, the count becomes 0 and both sums
                // come back as empty strings.
                this.TotalCount = DataTable.Rows.Count;
                this.TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                this.TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        
        /// <summary>
        /// 查询账单
        /// </summary>
        public void Query(string type)
        {
            try
            {
                // parameters and where grow together: each ? added to where gets its value added
                // at the same moment, so the positional order of values matches the order of the
                // placeholders in the final SQL.
                List<object> parameters = new List<object>();
                string where = "";

                if (BeginDate != null)
                {
                    // The date is formatted with the invariant culture as 'yyyy-MM-dd', so the
                    // result fits to_date's pattern whatever the current culture is.
                    string beginDate = this.BeginDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    parameters.Add(beginDate);
                    where = where + " and trunc(spb.create_date)>=to_date(?,'yyyy-MM-dd')";
                }

                if (EndDate != null)
                {
                    string endDate = this.EndDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    parameters.Add(endDate);
                    where = where + " and trunc(spb.create_date)<=to_date(?,'yyyy-MM-dd')";
                }

                //账单号
                if (!string.IsNullOrEmpty(BillNum))
                {
                    // Wrapping the value in % makes LIKE a contains match; for example BillNum
                    // "B7" becomes "%B7%".
                    parameters.Add("%" + BillNum + "%");
                    where = where + "AND SPB.BILL_NUM like ?";
                }
                List<string> myValues = new List<string>();
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    // Splits on runs of whitespace; for example "  A1   B2 " yields "", "A1", "B2"
                    // and "", and the check below drops the empty pieces, leaving the terms A1 and
                    // B2.
                    string[] strings = Regex.Split(Number, @"\s{1,}", RegexOptions.IgnoreCase);
                    foreach (var st in strings)
                    {
                        if (!st.ToString().Trim().Equals(""))
                        {
                            var value = st.ToString().Trim();
                            myValues.Add(value);
                        }
                    }
                }
                // NumberType picks which number the terms match: 0 is the item waybill, 1 is the
                // item tracking number, 2 is any of six order or tracking fields, 3 is the refer
                // number, 4 is the TELREBEX number, 5 is the lading number and 6 is the container
                // number. Any other value ignores Number.
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        // Each of the six BuildLikeCondition calls adds one parameter per term,
                        // and C# evaluates interpolation holes left to right, so the terms A1 and
                        // B2 add twelve values in the same order as the twelve ? marks.
                        var like = $"and ({BuildLikeCondition(myValues, "o.waybill_num", parameters)} or  {BuildLikeCondition(myValues, "o.tracking_Num", parameters)}  or  {BuildLikeCondition(myValues, "o.refer_num", parameters)} or {BuildLikeCondition(myValues, "o.telrebex_num", parameters)} or {BuildLikeCondition(myValues, "OT.LADING_NUM", parameters)} or {BuildLikeCondition(myValues, "OT.CONTAINER_NUM", parameters)}) ";
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                            spbi where spbi.waybill_num  in (select o.waybill_num from t_order o 
                            LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID where 1=1 {0} ))", like);

                    }
                }
                else if (NumberType == 0)
                {
                    // Types 0 and 1 match on the bill-item table directly; the other types go
                    // through t_order and its tracking rows joined by waybill number, so a bill
                    // matches when any of its items belongs to a matching order.
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                        spbi where 1=1 and ({0} ))", BuildLikeCondition(myValues, "spbi.waybill_num", parameters));

                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                spbi where 1=1 and ({0} ))", BuildLikeCondition(myValues, "spbi.tracking_Num", parameters));
                    }
                }else if (NumberType == 3)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        var like = $"and ({BuildLikeCondition(myValues, "o.refer_num", parameters)})";
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                            spbi where spbi.waybill_num  in (select o.waybill_num from t_order o 
                            LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID where 1=1 {0} ))", like);
                    }
                }else if (NumberType == 4)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        var like = $"and ({BuildLikeCondition(myValues, "o.telrebex_num", parameters)})";
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                            spbi where spbi.waybill_num  in (select o.waybill_num from t_order o 
                            LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID where 1=1 {0} ))", like);
                    }
                }else if (NumberType == 5)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        var like = $"and ({BuildLikeCondition(myValues, "OT.LADING_NUM", parameters)})";
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                            spbi where spbi.waybill_num  in (select o.waybill_num from t_order o 
                            LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID where 1=1 {0} ))", like);
                    }
                }else if (NumberType == 6)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        var like = $"and ({BuildLikeCondition(myValues, "OT.CONTAINER_NUM", parameters)})";
                        where = where + string.Format(@"and spb.id in (select spbi.bill_id from t_service_provider_bill_item 
                            spbi where spbi.waybill_num  in (select o.waybill_num from t_order o 
                            LEFT JOIN T_ORDER_TRACKING OT ON OT.ORDER_ID=O.ID where 1=1 {0} ))", like);
                    }
                }

                // Added after any Number parameters, matching where its ? falls in the SQL.
                if (ServiceProviderId!=null)
                {
                    parameters.Add(ServiceProviderId);
                    where = where + " and spb.service_provider_id=?";
                }


                where = where + " order by spb.id desc";
                // diff_count counts a bill's items whose diff_weight is not 0, and total_weight
                // sums service_provider_weight over its items; nvl makes both 0 for a bill with no
                // items. payment_amount sums the pay items with the same bill_num and is null when
                // there are none. Every filter is appended after the provider join condition,
                // which is why each fragment starts with and.
                string sql = SqlUtils.ConvertSql($@"
                                select spb.id,
                                       spb.service_provider_id,
                                       sp.name as service_provider_name,
                                       spb.bill_num,
                                       spb.amount,
                                       spb.order_count,
                                       spb.original_amount,
                                       spb.currency,
                                       spb.exchange_rate,
                                       spb.create_user,
                                       to_char(spb.create_date, 'yyyy-mm-dd hh24:mi') as create_date,
                                       spb.status,
                                       spb.payment_status,
                                       spb.memo,
                                       (select nvl(sum(1), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.diff_weight != 0
                                           and spbi.bill_id = spb.id) as diff_count,
                                       (select nvl(sum(spbi.service_provider_weight), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.bill_id = spb.id) as total_weight,
                                         (select sum(tt.payment_amount) from t_service_provider_pay_item tt where tt.bill_num=spb.bill_num group by tt.bill_num) payment_amount
                                  from t_service_provider_bill spb, t_service_provider sp
                                    where sp.id = spb.service_provider_id {where}", 5000, 0);

                // The query, the grid update and the IsLoading flag are all skipped when
                // ConvertSql returns an empty string.
                if (!string.IsNullOrEmpty(sql))
                {
                    // Type "1" replaces the table with fresh results, and this clears the
                    // old rows first on the UI thread. Type "2" appends the result rows to the
                    // current table, which must then already exist with the same columns.
                    if (type == "1")
                    {
                        this.DataTable?.Clear();
                    }

                    // The query runs on a worker thread; when Query is started from the UI thread,
                    // RunWorkerCompleted comes back on that thread, and that is where the bound
                    // table and totals are changed.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.IsLoading = true;
                            DataTable dataTable = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            // If the query throws, its message is shown and e.Result stays null,
                            // which the completed handler treats as no data.
                            e.Result = dataTable;
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }   
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        // A null result leaves the current table untouched; only IsLoading is
                        // reset.
                        DataTable dataTables = (DataTable)e.Result;
                        if (dataTables != null)
                        {
                            // Type "2" falls back to replacing when no table exists yet, since
                            // there is nothing to append to.
                            if (type == "1" || DataTable == null)
                            {
                                this.DataTable = dataTables;
                            }

                            else if (type == "2")
                            {
                                foreach (DataRow dataRow in dataTables.Rows)
                                {
                                    // Rows are copied by value through ItemArray, so the new
                                    // result must have the same column order as the current table.
                                    DataTable.Rows.Add(dataRow.ItemArray);
                                }
                            }

                            // The totals cover every row now in the table, including appended
                            // ones; with any other type and an existing table, the rows stay as
                            // they were and only the totals are recomputed.
                            this.TotalCount = DataTable.Rows.Count;
                            this.TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                            this.TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
                        }

                        this.IsLoading = false;
                    };
                    // Returns at once; the grid and totals change later, when the worker
                    // completes.
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Returns one "column like ?" per term joined with or, and appends "%term%" for each term
        /// to parameters as a side effect. For example, the terms A1 and B2 on spbi.waybill_num
        /// give "spbi.waybill_num like ? or spbi.waybill_num like ?" and add "%A1%" and "%B2%".
        /// Callers reach it only when Number has a non-blank character, so there is at least one
        /// term.
        /// </summary>
        private static string BuildLikeCondition(List<string> values, string column, List<object> parameters)
        {
            List<string> conditions = new List<string>();
            foreach (var value in values)
            {
                parameters.Add("%" + value + "%");
                conditions.Add(column + " like ?");
            }
            return string.Join(" or ", conditions);
        }

        /// <summary>
        /// 更新不刷新
        /// </summary>
        private void UpdateRow(int? id)
        {
            // A null id, such as a selected row with no ID value, skips the refresh.
            if (id==null)
            {
                return;
            }
            // The select list repeats Query's, so the fetched columns come in the same order and
            // their ItemArray can be written over the grid row.
            string sql = $@"
                               select spb.id,
                                       spb.service_provider_id,
                                       sp.name as service_provider_name,
                                       spb.bill_num,
                                       spb.amount,
                                       spb.order_count,
                                       spb.original_amount,
                                       spb.currency,
                                       spb.exchange_rate,
                                       spb.create_user,
                                       to_char(spb.create_date, 'yyyy-mm-dd hh24:mi') as create_date,
                                       spb.status,
                                       spb.payment_status,
                                       spb.memo,
                                       (select nvl(sum(1), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.diff_weight != 0
                                           and spbi.bill_id = spb.id) as diff_count,
                                       (select nvl(sum(spbi.service_provider_weight), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.bill_id = spb.id) as total_weight,
                                         (select sum(tt.payment_amount) from t_service_provider_pay_item tt where tt.bill_num=spb.bill_num group by tt.bill_num) payment_amount
                                  from t_service_provider_bill spb, t_service_provider sp
                                    where sp.id = spb.service_provider_id and spb.id={id}
                                    and rownum<=100  
                                    ";
            DataTable dataTable1 = DataTable.Clone();
            
             dataTable1 = DataRequest.Query(sql, true);
            
            DataRow dataRow = dataTable1?.Rows[0];
            // Every row with this ID takes the fetched values in place, so the grid keeps its
            // other rows and their order without a full reload.
            DataTable.Select($"[ID] = {id}").ToList().ForEach(r => { r.ItemArray = dataRow.ItemArray; });
        }

        /// <summary>
        /// Opens the import dialog with no Id set; a true dialog result triggers a full reload.
        /// </summary>
        public void Add()
        {
            try
            {
                ServiceProviderBillImportWindow window = new ServiceProviderBillImportWindow();
                if (window.ShowDialog() == true)
                {
                    this.Query("1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Edits the bill in the current Row: the dialog's view model gets that ID, and on a true
        /// result only that row is refreshed through UpdateRow.
        /// </summary>
        public void Update()
        {
            int? id = null;
            if (this.Row != null)
            {   
                // Convert<int?> reads the ID cell as a nullable int, and UpdateRow skips the
                // refresh when it is null.
                id = Row["ID"].Convert<int?>();

                try
                {
                    ServiceProviderBillImportWindow window = new ServiceProviderBillImportWindow();
                    (window.DataContext as ServiceProviderBillImportWindowViewModel).Id = id;
                    
                    if (window.ShowDialog() == true)
                    {   
                        this.UpdateRow(id);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }   
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Deletes the selected bills on the server after confirmation and reloads the whole list
        /// on success.
        /// </summary>
        public void Delete()
        {
            try
            {
                List<string> lists = DataTable.AsEnumerable()
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString()).ToList();
                if (lists.Count > 0)
                {
                    if(MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected","Lang.Order"),Language.Get("Lang.Title.Alert"),MessageBoxButton.OKCancel, MessageBoxImage.Question)==MessageBoxResult.OK)
                    {
                        List<object> parameters = new List<object>();
                        
                        foreach (var list in lists)
                        {
                            // Each id is sent as its own object, so ids 12 and 15 serialize to
                            // [{"id":12},{"id":15}].
                            Dictionary<string,long> dictionary = new Dictionary<string, long>();
                            dictionary.Add("id",Int64.Parse(list.ToString()));
                            parameters.Add(dictionary);
                        }
                        var json = JsonConvert.SerializeObject(parameters);
                        var result = DataRequest.Post<int?>("/serviceProviderBill/delete", json, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            Query("1");
                        }
                        else
                        {
                            // On failure the grid is not reloaded, so the selected rows stay on
                            // screen.
                            MessageBox.Show(Language.Get("Lang.DeleteFailed")+" "+result.Message);
                        }
                    }


                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Same flow as Add: the import dialog without an Id, then a full reload when it returns
        /// true.
        /// </summary>
        public void ImportWindow()
        {
            try
            {
                ServiceProviderBillImportWindow window = new ServiceProviderBillImportWindow();
                if (window.ShowDialog() == true)
                {
                    this.Query("1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Hands the current table to an export window together with a fixed column list; only the
        /// listed columns are exported, in this order.
        /// </summary>
        private void Export()
        {
            try
            {
                // A table with no columns counts as no data, as well as a null table.
                if (this.DataTable == null || this.DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }

                List<ExcelGridTextColumn> excelColumns = new List<ExcelGridTextColumn>();
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillName"), "BILL_NUM"));
                // Payment status values pass through ResourceUtils.Status with the "PaymentStatus"
                // group before export; the other columns are written as they are.
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentStatus"), "PAYMENT_STATUS", value => ResourceUtils.Status("PaymentStatus", value)));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalBillWeight"), "TOTAL_WEIGHT"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalBills"), "ORDER_COUNT"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TheTotalAmountOfTheBill"), "AMOUNT"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillCurrency"), "CURRENCY"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExchangeRate"), "EXCHANGE_RATE"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LocalCurrencyAmount"), "ORIGINAL_AMOUNT"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DifferenceTicket"), "DIFF_COUNT"));
                excelColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));

                ExportWindow exportWindow = new ExportWindow();
                (exportWindow.DataContext as ExportViewModel).DataSouce = this.DataTable;
                (exportWindow.DataContext as ExportViewModel).Columns = excelColumns;
                (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.MainMenuItem.ServiceProviderBill");
                // Show, not ShowDialog, so this method returns at once while the export window
                // stays open.
                exportWindow.Show();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }

    /// <summary>
    /// Body of /serviceProviderBill/update: the bill ids and the payment status
    /// (t_service_provider_bill.payment_status) to set on them.
    /// </summary>
    internal class bh<TIds, TStatus>
    {
        public bh(TIds ids, TStatus paymentStatus)
        {
            Ids = ids;
            PaymentStatus = paymentStatus;
        }

        [JsonProperty("ids")]
        public TIds Ids { get; private set; }

        [JsonProperty("paymentStatus")]
        public TStatus PaymentStatus { get; private set; }
    }
}
