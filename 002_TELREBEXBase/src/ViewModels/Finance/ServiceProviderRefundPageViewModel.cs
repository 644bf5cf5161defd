/*
 * Backs a WPF page that lists service provider refund batches. They can be filtered by
 * last-modified date, status, batch number and provider, and by waybill or tracking numbers pasted
 * one per line. Query builds a parameterised SQL string, runs it on a BackgroundWorker and
 * publishes up to 100 rows through DataTable. BuildInClause turns each number list into positional
 * placeholders in chunks of 1000. Add and Modify open the refund dialog, Delete posts the selected
 * row's id, and each reloads through Query on success; Row holds the selected grid row used by
 * Modify and Delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Text.RegularExpressions;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using TELREBEX.Base.Data;
using TELREBEX.Base.Views.Finance;
using TELREBEX.Base.Include;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Each setter raises PropertyChanged with the property's own name and runs no query, so
    /// filters apply only when QueryCommand runs.
    /// </summary>
    class ServiceProviderRefundPageViewModel : NotificationObject
    {
        private DataTable _dataTable;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private int? _serviceProviderId;
        private bool _isLoading;
        private int? _refundState;
        private string _waybillNumber;
        private string _transportNumber;
        private string _batchNumber;

        private DataRowView _row;
        private Visibility _menuVisible;

        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 新增
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 修改
        /// </summary>
        public DelegateCommand ModifyCommand { get; private set; }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }


        /// <summary>
        /// The commands exist before the initial Query. With every filter null that query returns
        /// the first 100 refunds by provider id descending.
        /// </summary>
        public ServiceProviderRefundPageViewModel()
        {
            MenuVisible = Visibility.Visible;

            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand(Query);
            ModifyCommand = new DelegateCommand(Modify);
            DeleteCommand = new DelegateCommand(Delete);

            //默认查询
            Query();
        }

    /// <summary>
    /// Becomes true inside the worker and false in the completed handler, covering one query round
    /// trip.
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
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }

            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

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

        public int? ServiceProviderId
        {
            get
            {
                return _serviceProviderId;
            }

            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        public int? RefundState
        {
            get
            {
                return _refundState;
            }

            set
            {
                _refundState = value;
                RaisePropertyChanged("RefundState");
            }
        }

        public string WaybillNumber
        {
            get
            {
                return _waybillNumber;
            }

            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        public string TransportNumber
        {
            get
            {
                return _transportNumber;
            }

            set
            {
                _transportNumber = value;
                RaisePropertyChanged("TransportNumber");
            }
        }

        public string BatchNumber
        {
            get
            {
                return _batchNumber;
            }

            set
            {
                _batchNumber = value;
                RaisePropertyChanged("BatchNumber");
            }
        }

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

        public Visibility MenuVisible
        {
            get
            {
                return _menuVisible;
            }

            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Clauses and their values are appended in step, because the ? placeholders are
            // matched by position. Every block below, BuildInClause included, must add its values
            // at the moment its clause is appended.
            try
            {
                List<object> parameters = new List<object>();
                string where = "";

                // The date bounds apply to the day part of modify_date, not to refund_date, and
                // both ends are inclusive.
                if (BeginDate.HasValue)
                {
                    string beginDate = "";
                    // Formatted as on the payment page: the date part alone as yyyy-MM-dd,
                    // whatever the current culture.
                    beginDate = BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(beginDate);
                    where += " and trunc(t.modify_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate.HasValue)
                {
                    string endDate = "";
                    endDate = EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(endDate);
                    where += " and trunc(t.modify_date)<=to_date(?,'yyyy-MM-dd')";
                }

                if (RefundState.HasValue)
                {
                    parameters.Add(RefundState);
                    where += String.Format("AND t.status = ? ");
                }
                if (!String.IsNullOrEmpty(BatchNumber))
                {
                    parameters.Add(BatchNumber);
                    where += String.Format("AND t.batch_num = ? ");
                }

                // Collects the normalised numbers of one pasted list before they are bound.
                List<String> str = new List<String>();

                // IsNullOrWhiteSpace rules out input made only of blanks and line breaks. At least
                // one line therefore survives the loop, and str is never empty when BuildInClause
                // is called.
                if (!string.IsNullOrWhiteSpace(WaybillNumber))
                {
                    // Splits on \n only. A \r left by Windows line endings is removed by the Trim
                    // below, so "A1\r\nB2" yields A1 and B2.
                    var waybills = Regex.Split(WaybillNumber, "\n", RegexOptions.IgnoreCase);
                    foreach (string waybill in waybills)
                    {
                        if (!waybill.ToString().Trim().Equals(""))
                        {
                            string waybillnumber = waybill.ToString().Trim();
                            // ReturnNo's result replaces the typed number only when it is
                            // non-empty; otherwise the trimmed text is used as entered.
                            string rule = Utils.WaybillNumberRule.ReturnNo(waybillnumber);
                            if (!string.IsNullOrEmpty(rule))
                            {
                                waybillnumber = rule;
                            }
                            str.Add(waybillnumber);
                        }
                    }
                    where += string.Format("and t.id in (select i.refund_id from t_service_provider_refund_item i where ({0})) ", BuildInClause(str, "i.waybill_num ", parameters));
                }

                // Tracking numbers go through the same normalisation but match the items'
                // TRACKING_NUM. When both lists are given, each adds its own subquery, so a refund
                // must have items matching both.
                if (!string.IsNullOrWhiteSpace(TransportNumber))
                {
                    // str is replaced rather than cleared. The waybill values were already copied
                    // into parameters by BuildInClause, so they stay bound.
                    str = new List<String>();
                    var waybills = Regex.Split(TransportNumber, "\n", RegexOptions.IgnoreCase);
                    foreach (string waybill in waybills)
                    {
                        if (!waybill.ToString().Trim().Equals(""))
                        {
                            string waybillnumber = waybill.ToString().Trim();
                            string rule = Utils.WaybillNumberRule.ReturnNo(waybillnumber);
                            if (!string.IsNullOrEmpty(rule))
                            {
                                waybillnumber = rule;
                            }
                            str.Add(waybillnumber);
                        }
                    }
                    where += string.Format("and t.id in (select i.refund_id from t_service_provider_refund_item i where ({0})) ", BuildInClause(str, "i.TRACKING_NUM ", parameters));
                }

                // The provider value is added after any list values, matching the position of its
                // clause.
                if (ServiceProviderId.HasValue)
                {
                    parameters.Add(ServiceProviderId);
                    where += " and t.service_provider_id = ?";
                }
                where += "  order by t.service_provider_id desc";

                // The order by sits inside the inner select and rownum<=100 is applied outside it,
                // so the rows are the top 100 after sorting. remainamount is computed per row as
                // amount minus refund_amount.
                var sql = string.Format($@"
                       select * from (select t.id,
                       sp.name provider_name,
                       t.service_provider_id,
                       t.batch_num, 
                       to_char(t.refund_date, 'yyyy-mm-dd hh24:mi') as refund_date,
                       t.amount,
                       t.refund_amount,
                       t.create_user, 
                        to_char(t.create_date, 'yyyy-mm-dd hh24:mi') as create_date,
                       t.modify_user, 
                       to_char(t.modify_date, 'yyyy-mm-dd hh24:mi') as modify_date,
                       t.status,
                       t.memo,
                      (t.amount - t.refund_amount) remainamount
                  from T_SERVICE_PROVIDER_REFUND t left join t_service_provider sp
                       on t.service_provider_id = sp.id
                        where 1=1  {where}) where rownum<=100  ");


                if (sql != null && sql != "")
                {
                    // Empties the grid before the worker starts. The table object is replaced when
                    // the worker completes.
                    DataTable?.Clear();
                    var work = new BackgroundWorker();
                    work.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable data = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = data;
                        }
                        catch (Exception ex)
                        {
                            // After a failure e.Result stays null, so the completed handler sets
                            // DataTable to null.
                            MessageBox.Show(ex.Message);
                        }
                    };

                    work.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    work.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Adds one ? per value and pushes the values onto parameters in the same order. Values are
        /// grouped 1000 at a time because Oracle rejects an IN list longer than that. For example,
        /// 2500 values give groups of 1000, 1000 and 500 joined with " or ". An empty list returns
        /// an empty string.
        /// </summary>
        private static string BuildInClause(List<String> values, string column, List<object> parameters)
        {
            var parts = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                int count = Math.Min(1000, values.Count - i);
                var marks = new string[count];
                for (int j = 0; j < count; j++)
                {
                    marks[j] = "?";
                    parameters.Add(values[i + j]);
                }
                // column must end with a space, since "in (" is appended directly. "i.waybill_num
                // " with two values gives "i.waybill_num in (?,?)".
                parts.Add(column + "in (" + string.Join(",", marks) + ")");
            }
            return string.Join(" or ", parts);
        }

        public void Add()
        {
            try
            {

                // Opens an empty refund dialog; only a true dialog result triggers a reload.
                ServiceProviderBillAddRefundWindow window = new ServiceProviderBillAddRefundWindow();

                if (window.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Delete()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            // The id cell is sent without conversion, serialized as whatever type the DataTable
            // column holds, inside a one-element array.
            var list = new List<object>();
            list.Add(new
            {
                id = Row["id"]
            });

            string jsonString = JsonConvert.SerializeObject(list);

            // Runs synchronously on the UI thread. Only a Status of exactly "success" leads to the
            // toast and the reload.
            Common.Result<int?> resutl = DataRequest.Post<int?>("/serviceProviderBill/refund/delete", jsonString, 300000);

            if (resutl.Status == "success")
            {
                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                Query();
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DeleteFailed"));
            }
        }

        private void Modify()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            try
            {
                // The dialog's view model receives the selected row after construction. If
                // DataContext is not that type, the null from the as-cast raises an exception that
                // the catch below shows.
                ServiceProviderBillAddRefundWindow window = new ServiceProviderBillAddRefundWindow();
                (window.DataContext as ServiceProviderBillAddRefundWindowViewModel).RefundRow = Row;

                if (window.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
