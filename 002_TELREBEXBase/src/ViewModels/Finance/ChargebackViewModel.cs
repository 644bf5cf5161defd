/*
 * Lists withholding records, from t_withhold joined to t_client for the client name, filtered by
 * client name, bill number and a creation-date range. Query builds the WHERE clause and its
 * positional parameter list together, sets the row window in the shared PageArgument, and runs the
 * database query on a BackgroundWorker. A type "1" query starts a new result and a type "2" query
 * appends the next page. After each load, removal or keep, TotalCount and TotalFee are recomputed
 * from DataList. RemoveSelectedItem and KeepSelectedItem trim the loaded rows by their IsSelected
 * column without querying again.
 */
using Common;
using Common.Export;
using Common.Model;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using TELREBEX.Base.Views.WIN;

namespace TELREBEX.Base.ViewModels.Finance
{
    class ChargebackViewModel : NotificationObject
    {
        private int _totalCount;
        private string _totalFee = "0";
        private string _totalWeight = "0";

        public DelegateCommand<string> QueryCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        //删除选中项
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        //保留当前查询结果中的选中项
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Holds the text of a DataTable.Compute sum, so it becomes an empty string when the table
        /// has no rows.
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

        public string TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                _totalWeight = value;
                this.RaisePropertyChanged("TotalWeight");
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
        private DataTable _dataList;
        /// <summary>
        /// 数据源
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

        /// <summary>
        /// Set by Client from the picker, but Query filters on ClientName, not on this id.
        /// </summary>
        private int? _clientId;

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        private string _billNumber;

        public string BillNumber
        {
            get { return _billNumber; }
            set
            {
                _billNumber = value;
                this.RaisePropertyChanged("BillNumber");
            }
        }

        private string _clientName;
        /// <summary>
        /// 客户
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
            get
            {
                return _beginDate;
            }
            set
            {
                _beginDate = value;
                RaisePropertyChanged("BeginDate");
            }
        }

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
                RaisePropertyChanged("EndDate");
            }
        }
        /// <summary>
        /// Window size for the first page: a type "1" query uses it as RowsStart, while a type "2"
        /// query always advances by a fixed 5000.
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

        public ChargebackViewModel()
        {
            this.QueryCommand = new DelegateCommand<string>(this.Query);
            this.ClientCommand = new DelegateCommand(this.Client);
            this.RemoveSelectedItemCommand = new DelegateCommand(this.RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(this.KeepSelectedItem);
        }

        /// <summary>
        /// type selects the paging mode: "1" resets to the first window and replaces DataList, and
        /// "2" moves to the next window and appends. Any other value leaves PageArgument unchanged
        /// and, when DataList already exists, appends nothing and only recomputes the totals.
        /// </summary>
        public void Query(string type)
        {
            try
            {
                // Each "?" in sql_params is positional, so values must be added to sqlParameters
                // in the same order as their clauses are appended.
                List<object> sqlParameters = new List<object>();
                string sql_params = "";
                if (!string.IsNullOrWhiteSpace(ClientName))
                {
                    sqlParameters.Add(ClientName);
                    // Matches the client name exactly, not as a pattern.
                    sql_params += " and c.name = ?";
                }
                if (!string.IsNullOrWhiteSpace(BillNumber))
                {
                    sqlParameters.Add(BillNumber);
                    // Added twice because the subquery matches either the waybill number or the
                    // TELREBEX number.
                    sqlParameters.Add(BillNumber);
                    sql_params += " and t.bill_num in (select o.waybill_num from t_order o where o.waybill_num = ? or o.telrebex_num = ?  )";
                }
                if (BeginDate != null)
                {
                    // Formats the date part only, independent of the machine culture. For example
                    // 5 January 2020 becomes "2020-01-05".
                    string str_sdate = BeginDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    sqlParameters.Add(str_sdate);
                    // trunc strips the time from create_date, so the comparison is by calendar
                    // day.
                    sql_params += " and trunc(t.create_date)>=to_date(?,'yyyy-MM-dd')";

                }
                if (EndDate != null)
                {
                    string str_edate = EndDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    sqlParameters.Add(str_edate);
                    // Both bounds are inclusive: with BeginDate and EndDate both set to 5 January
                    // 2020, every row created on that day is returned.
                    sql_params += " and trunc(t.create_date)<=to_date(?,'yyyy-MM-dd')";
                }
                // PageArgument is shared state that SqlUtils.ConvertSql reads below. Its values
                // persist between calls, which is what lets a type "2" query continue from the
                // previous window.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    // Shifts the window up by 5000. With the default PageCount the first query
                    // uses RowsStart 5000 and RowsEnd 0, the next uses 10000 and 5000, and the one
                    // after uses 15000 and 10000.
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }
                string sql = SqlUtils.ConvertSql($@"
                                         select c.name,
                                                   t.bill_num,
                                                   t.amount,
                                                   t.create_user,
                                                   t.create_date,
                                                   t.modify_user,
                                                   t.modify_date,
                                                   t.memo
                                              from t_withhold t
                                              left join t_client c
                                                on t.client_id = c.id
                                              where 1=1 {sql_params} order by t.create_date desc", PageArgument.RowsStart, PageArgument.RowsEnd);
                // Nothing is queried when ConvertSql returns null or empty text.
                if (!string.IsNullOrEmpty(sql))
                {
                    if (type == "1")
                    {
                        // Clearing happens on the calling thread, before the worker starts.
                        DataList?.Clear();
                    }
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // IsLoading is set from the worker thread, and any error is shown from
                            // there too; e.Result then stays null.
                            IsLoading = true;
                            // The query runs off the UI thread; the closure captures sql and
                            // sqlParameters, and neither is changed after this point.
                            DataTable dataTable = DataRequest.Query(sql, sqlParameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // A failed DoWork left e.Result null, so the grid and the totals are kept
                        // and only IsLoading is cleared.
                        DataTable dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {
                            // A type "2" load with no earlier DataList takes the page as the whole
                            // list instead of appending to it.
                            if (type == "1" || DataList == null)
                            {
                                this.DataList = dataTable;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow item in dataTable.Rows)
                                {
                                    // Values are copied through ItemArray because a DataRow that
                                    // belongs to another table can't be added directly. This
                                    // relies on both tables having the same column order.
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }
                            TotalCount = DataList.Rows.Count;
                            // The filter "true" selects every row. On an empty table the sum is
                            // DBNull, so TotalFee becomes an empty string.
                            TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                        }
                        IsLoading = false;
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
        /// Opens the client picker modally; cancelling keeps the current ClientId and ClientName.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }
        /// <summary>
        /// 删除选中项
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The selected rows are collected with ToList before any removal, because removing
                // from Rows while enumerating it would break the enumeration. bool.Parse accepts
                // only true or false text, so a DBNull IsSelected throws during ToList, before
                // anything is removed, and the catch below reports it.
                foreach (var row in DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataList.Rows.Remove(row);
                }
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        /// <summary>
        /// 保留当前查询结果中的选中项
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Selection follows the same IsSelected rule as RemoveSelectedItem.
                var data = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable d = new DataTable();
                // Clone copies the schema only. The selected rows' values are copied in, and
                // DataList is then replaced, so change notification fires with a new table
                // instance.
                d = DataList.Clone();
                foreach (DataRow dataRow in data)
                {
                    d.Rows.Add(dataRow.ItemArray);
                }
                this.DataList = d;
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

    }
}
