/*
 * Backs a WPF page that lists service provider payments. It turns the optional filter properties
 * into a parameterised SQL query, runs that query on a BackgroundWorker and publishes the result
 * through the DataTable property. The add, detail and delete commands each open a dialog or post
 * to the server, and on success call Query again so the grid shows the change. Row holds the
 * grid's selected row and is the shared input for Detail and Delete. The constructor runs Query
 * once with every filter empty, so the page opens with up to 100 payments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using TELREBEX.Base.Views.Finance;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// Each settable property raises PropertyChanged with its own name so bound controls refresh.
    /// No setter runs a query, so a changed filter takes effect only when QueryCommand runs.
    /// </summary>
    class ServiceProviderPaymentPageViewModel : NotificationObject
    {
        private DataTable _dataTable;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private int? _serviceProviderId;
        private bool _isLoading;
        private int? _payMethod;
        private string _paymentNumber;
        private string _paymentAccountName;
        private string _payer;

        /// <summary>
        /// The selected grid row; Detail and Delete show a message and stop while it is null.
        /// </summary>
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
        public DelegateCommand DetailCommand { get; private set; }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }


        /// <summary>
        /// The commands are created before the first Query so they exist when the view binds. Query
        /// only reads the filter properties, and they are all null at this point.
        /// </summary>
        public ServiceProviderPaymentPageViewModel()
        {
            MenuVisible = Visibility.Visible;

            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand(Query);
            DetailCommand = new DelegateCommand(Detail);
            DeleteCommand = new DelegateCommand(Delete);

            //默认查询
            Query();
        }

        /// <summary>
        /// Set to true inside the worker and back to false in the completed handler, so it spans
        /// one query round trip.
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

        public int? PayMethod
        {
            get
            {
                return _payMethod;
            }

            set
            {
                _payMethod = value;
                RaisePropertyChanged("PayMethod");
            }
        }

        public string PaymentNumber
        {
            get
            {
                return _paymentNumber;
            }

            set
            {
                _paymentNumber = value;
                RaisePropertyChanged("PaymentNumber");
            }
        }

        public string PaymentAccountName
        {
            get
            {
                return _paymentAccountName;
            }

            set
            {
                _paymentAccountName = value;
                RaisePropertyChanged("PaymentAccountName");
            }
        }

        public string Payer
        {
            get
            {
                return _payer;
            }

            set
            {
                _payer = value;
                RaisePropertyChanged("Payer");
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
            // Each filter appends one clause and pushes its value onto parameters in the same
            // order, because the ? placeholders are positional. With only PayMethod and Payer set,
            // parameters becomes [PayMethod, Payer] and the clauses read "AND t.PAYMENT_METHOD = ?
            // AND t.PAYMENT_USER = ?".
            try
            {
                List<object> parameters = new List<object>();
                string where = "";

                // trunc drops the time of day from payment_date, so both the begin and end bounds
                // include the whole day.
                if (BeginDate.HasValue)
                {
                    string beginDate = "";
                    // Formats the date part alone as yyyy-MM-dd so to_date can read it with
                    // 'yyyy-MM-dd', whatever the current culture.
                    beginDate = BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(beginDate);
                    where += " and trunc(payment_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate.HasValue)
                {
                    string endDate = "";
                    endDate = EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(endDate);
                    where += " and trunc(payment_date)<=to_date(?,'yyyy-MM-dd')";
                }

                if (PayMethod.HasValue)
                {
                    parameters.Add(PayMethod);
                    where += String.Format("AND t.PAYMENT_METHOD = ? ");
                }
                // Empty strings count as no filter, so clearing a text box removes its condition.
                if (!String.IsNullOrEmpty(PaymentNumber))
                {
                    parameters.Add(PaymentNumber);
                    where += String.Format("AND t.PAYMENT_NUM = ? ");
                }
                if (!String.IsNullOrEmpty(PaymentAccountName))
                {
                    parameters.Add(PaymentAccountName);
                    where += String.Format("AND t.PAYMENT_ACCOUNT = ? ");
                }
                if (!String.IsNullOrEmpty(Payer))
                {
                    parameters.Add(Payer);
                    where += String.Format("AND t.PAYMENT_USER = ? ");
                }

                // The provider clause is added last, so its value must stay last in parameters.
                if (ServiceProviderId.HasValue)
                {
                    parameters.Add(ServiceProviderId);
                    where += " and t.service_provider_id = ?";
                }
                where += "  order by t.service_provider_id desc";

                // The order by ends up inside the inner select, and rownum<=100 is applied outside
                // it, so the page gets the first 100 rows after sorting by provider id descending.
                // The amount column sums the payment's item rows, and nvl turns a payment without
                // items into 0.
                var sql = string.Format($@"
                                select * from (select t.id,
                                t.service_provider_id,
                                sp.name provider_name,
                                t.payment_num,
                                to_char(t.payment_date,'yyyy-mm-dd hh24:mi:ss') as payment_date,
                                (SELECT nvl(sum(payment_amount),0) FROM T_SERVICE_PROVIDER_PAY_ITEM i where i.payment_id = t.id)  amount,
                                t.description,
                                t.create_user, 
                                to_char(t.create_date,'yyyy-mm-dd hh24:mi:ss') as create_date,
                                t.modify_user,
                                to_char(t.modify_date,'yyyy-mm-dd hh24:mi:ss') as modify_date,
                                t.status,
                                t.memo,
                                t.payment_method, 
                                t.payment_user,
                                t.payment_account
                           from T_SERVICE_PROVIDER_PAYMENT t
                           left join t_service_provider sp
                             on t.service_provider_id = sp.id
                            where 1=1  {where}) where rownum<=100
                                    ");


                if (sql != null && sql != "")
                {
                    // The database call runs on the worker's thread so the UI stays responsive.
                    // When the worker is started from the UI thread, the completed handler runs
                    // back on that thread.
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
                            // On failure the message is shown and e.Result stays null, so the
                            // completed handler then sets DataTable to null.
                            MessageBox.Show(ex.Message);
                        }
                    };

                    work.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // Empties the current grid before the new query starts. The table object
                    // itself is replaced only when the worker completes.
                    DataTable?.Clear();
                    work.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Add()
        {
            try
            {

                // The dialog opens without a row, unlike Detail. Only a true dialog result
                // triggers a reload.
                ServiceProviderBillAddPaymentWindow window = new ServiceProviderBillAddPaymentWindow();
                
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

        private void Detail()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            try
            {
                // The selected row is handed to the dialog's view model after the window is built.
                // If DataContext is not that view model, the as-cast yields null, and the
                // resulting exception is caught and shown below.
                ServiceProviderBillAddPaymentWindow window = new ServiceProviderBillAddPaymentWindow();
                (window.DataContext as ServiceProviderBillAddPaymentWindowViewModel).PaymentRow = Row;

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
            
            if(Row["id"] != null)
            {
                // The id is converted to int? and sent as a one-element array, serialized like
                // [{"id":42}].
                var list = new List<object>();
                list.Add(new
                {
                    id = Converter.Convert<int?>(Row["id"])
                });

                string jsonString = JsonConvert.SerializeObject(list);
                // Runs synchronously on the UI thread. Only a Status of exactly "success" counts
                // as deleted, and then Query reloads the grid.
                Common.Result<int?> resutl = DataRequest.Post<int?>( "/serviceProviderBill/payment/delete", jsonString, 300000);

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
        }
    }
}
