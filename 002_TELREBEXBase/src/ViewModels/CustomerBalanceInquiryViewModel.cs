/*
 * Drives a customer balance inquiry screen. Query builds an Oracle SQL statement with optional
 * filters, runs it on a BackgroundWorker and publishes the result as DataTable, while Row holds
 * the grid's current row for the per-client dialogs. AccountBalance and CreditLine open edit
 * windows for that row and rerun Query when the window returns true, and Client fills the name
 * filter from the client picker. Export hands the current table and a fixed column list to an
 * export window. Delete posts the IDs of rows ticked in the IsSelected column, and IsSelectAll
 * writes its value into every row's IsSelected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Common.UI;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Utils;
using Newtonsoft.Json.Linq;
using Common.Export;
using TELREBEX.Base.Views.WIN;
using TELREBEX.Base.Views.Customer;
using TELREBEX.Base.ViewModel.Customer;

namespace TELREBEX.Base.ViewModels
{
    public class CustomerBalanceInquiryViewModel : NotificationObject
    {
        private string _selectionFormat;


        private bool _isArrears;
        private int? _clientId;
        private string _clientName;
        private string _managerMent;
        private string _settlerName;
        private bool _isLoading;
        private DataTable _dataTable;
        private DataRowView _row;

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand AccountBalanceCommand { get; private set; }

        public DelegateCommand CreditLineCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand ExportCommand { get; private set; }

        public string SelectionFormat
        {
            get
            {
                return _selectionFormat;
            }
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        public bool IsArrears
        {
            get
            {
                return _isArrears;
            }
            set
            {
                _isArrears = value;
                this.RaisePropertyChanged("IsArrears");
            }
        }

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

        public string ManagerMent
        {
            get
            {
                return _managerMent;
            }
            set
            {
                _managerMent = value;
                this.RaisePropertyChanged("ManagerMent");
            }
        }

        public string SettlerName
        {
            get
            {
                return _settlerName;
            }
            set
            {
                _settlerName = value;
                this.RaisePropertyChanged("SettlerName");
            }
        }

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

        public DataTable DataTable { get => _dataTable; set { _dataTable = value; this.RaisePropertyChanged("DataTable"); } }
        public DataRowView Row { get => _row; set { _row = value; this.RaisePropertyChanged("Row"); } }

        private bool? _IsSelectAll = false;
        /// <summary>
        /// A null value, or a null DataTable, leaves the rows unchanged. True or false is copied
        /// into every row's IsSelected, so true ticks all rows. Nothing in this class updates this
        /// flag when rows are ticked one by one.
        /// </summary>
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow dr in DataTable.Rows)
                    {
                        dr["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }

        public CustomerBalanceInquiryViewModel() {
            this.QueryCommand = new DelegateCommand(Query);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.AccountBalanceCommand = new DelegateCommand(AccountBalance);
            this.ExportCommand = new DelegateCommand(Export);
            this.ClientCommand = new DelegateCommand(Client);
            this.CreditLineCommand = new DelegateCommand(CreditLine);
        }
        /// <summary>
        /// Only a true dialog result copies the picked client. The picker's ManagerName is not used
        /// here. The picked name becomes the ClientName filter for the next Query.
        /// </summary>
        public void Client() {
            var win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }

        public void Query()
        {     
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;     
            // Clearing the name also clears ClientId, so a stale id does not outlive its name. The
            // SQL filters on the name only.
            if (string.IsNullOrEmpty(this.ClientName))
            {
                this.ClientId = null;
            }
  

            try
            {
                List<object> parameters = new List<object>();

                var query = "";
                var orderby = "";


                // Each filter is appended after the WHERE 1 = 1 on the outer select, using a ?
                // placeholder whose value goes into parameters. The blocks must stay in the same
                // order as their placeholders so each value binds to the right condition.
                if (!string.IsNullOrEmpty(this.ClientName))
                {
                    // Both sides are upper-cased, so the client-name match ignores case: "acme"
                    // matches "ACME Ltd".
                    query += string.Format(" and upper(client_name) like '%'||?||'%'");
                    parameters.Add(this.ClientName.ToUpper());
                }
                if (!string.IsNullOrEmpty(this.ManagerMent))
                {
                    // The manager filter is a case-sensitive contains match.
                    query += string.Format("and manager_name like '%'||?||'%'");
                    parameters.Add(this.ManagerMent);
                }

                if (!string.IsNullOrEmpty(this.SettlerName))
                {
                    // The settler name must match exactly.
                    query += string.Format("and settler_name=?");
                    parameters.Add(this.SettlerName);
                }
                // Users holding the Q_Client permission only see clients whose manager_name equals
                // the Name stored in the application properties. A missing Name entry throws at
                // ToString, and the outer catch shows the error.
                if (Common.UserPermition.HasPermition("Q_Client"))
                {
                    query += string.Format("and manager_name=? ");
                    parameters.Add(System.Windows.Application.Current.Properties["Name"].ToString());
                }
                // Keeps only the rows whose computed total_arrears is above zero.
                if (this.IsArrears)
                {
                    query += string.Format("and total_arrears>0 ");
                }

                // For each client with a payment row whose bill_type is null, the query computes
                // several amounts. amount is the cached account balance, and bill_amount sums fees
                // whose is_payment is not 1. total_amount sums orders that have no fee rows, and
                // remaining_amount is the credit limit minus total_amount. total_arrears is
                // bill_amount + total_amount − amount, floored at 0. For example, bill 300,
                // fee-less orders 200 and balance 600 give total_arrears_two 500 and total_arrears
                // 0; with a balance of 100, total_arrears is 400. Results are ordered by the
                // pinyin of the client name.
                var sql = string.Format(@"
                                           
                                            select *
                                              from (select *
                                                      from (select c. id as client_id,
                                                                   c.address,
                                                                   c. name as client_name,
                                                                   c.status,
                                                                   c. type,
                                                                   p.pay_account,
                                                                   nvl(ca.amount, 0) amount,
                                                                   ca.update_date,
                                                                   c.settlement_mode,
                                                                   c.create_date,
                                                                   c.credit_limit,
                                                                   c.manager_name,
                                                                   c.settler_name,
                                                                   c.paydays,
                                                                   nvl(bi.bill_amount, 0) bill_amount,
                                                                   nvl(ob.total_amount, 0) total_amount,
                                                                   nvl(c.credit_limit, 0) - nvl(ob.total_amount, 0) remaining_amount,
                                                                   nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) total_arrears_two,
                                                                   (case
                                                                     when nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) -
                                                                          nvl(ca.amount, 0) < 0 then
                                                                      0
                                                                     else
                                                                      nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) -
                                                                      nvl(ca.amount, 0)
                                                                   end) total_arrears
                                                              from t_client c
                                                               inner join t_client_payment p on p.client_id=c.id and p.bill_type is null
                                                              left join t_cache_amount ca
                                                                on p.pay_account = ca.pay_account
                                                              left join (select nvl(sum(i.amount), 0) bill_amount,
                                                                               t.client_id
                                                                          from t_order t, t_order_fee i
                                                                         where t.id = i.order_id
                                                                           and i.is_payment <> 1
                                                                         
                                                                         group by t.client_id) bi
                                                                on bi.client_id = c. id
                                                              left join (select sum(o.total_amount) total_amount,
                                                                               o.client_id
                                                                          from t_order o
                                                                         where not exists
                                                                         (select 1
                                                                                  from t_order      b,
                                                                                       t_order_fee i
                                                                                 where b.id = i.order_id
                                                                                   and b.id = o.id
                                                                                  )
                                                                         group by o.client_id) ob
                                                                on ob.client_id = c. id where 1 = 1 
                                                            order by nlssort(c. name,'NLS_SORT=SCHINESE_PINYIN_M'))
                                                     where 1 = 1 {0})", query, orderby);

                if (!string.IsNullOrEmpty(sql))
                {
                    // The old rows are cleared before the worker starts, so the grid empties right
                    // away.
                    this.DataTable?.Clear();
                    var bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            this.IsLoading = true;

                            var dt =DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                            // The table returns through e.Result and is assigned in
                            // RunWorkerCompleted. If the query threw, Result stays null and
                            // DataTable becomes null.
                            e.Result = dt;
                        }
                        catch (Exception exc)
                        {
                            MessageBox.Show(exc.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        this.DataTable = (DataTable)e.Result;
                        this.IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show(exc.Message);
            }
        }
        /// <summary>
        /// Reads CLIENT_ID, PAY_ACCOUNT and ADDRESS from the current row and hands them to the
        /// balance window's view model before showing the window modally. A true dialog result
        /// reruns Query so the balances refresh. Without a current row, the method only shows a
        /// prompt.
        /// </summary>
        public void AccountBalance() {
            int? id = null; ;
            string payaccount = "";
            if (this.Row != null)
            {
                id = Converter.Convert<int?>(this.Row["CLIENT_ID"]);
                payaccount = Converter.Convert<string>(this.Row["PAY_ACCOUNT"]);
               
                var win = new AccountBalanceWindow();
                (win.DataContext as ViewModel.Customer.AccountBalanceViewModel).ClientId = id;
                (win.DataContext as ViewModel.Customer.AccountBalanceViewModel).PaymentAccount = payaccount;
                (win.DataContext as ViewModel.Customer.AccountBalanceViewModel).ClientAddress = Converter.Convert<string>(this.Row["ADDRESS"]);
                if (win.ShowDialog() == true)
                {
                    this.Query();
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }

        }

        /// <summary>
        /// Passes only the client id. SetCreditLineViewModel reads the other client fields from the
        /// database in its own Query.
        /// </summary>
        public void CreditLine() {
            int? id = null; ;
            if (this.Row != null)
            {
                id = Converter.Convert<int?>(this.Row["CLIENT_ID"]);
               
                var win = new SetCreditLineWindow();
                (win.DataContext as SetCreditLineViewModel).Id = id;
               
               
                if (win.ShowDialog() == true)
                {
                    this.Query();
                }
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Requires a table with at least one column, so a loaded table with no rows still exports.
        /// Each ExcelGridTextColumn pairs a localized header with a column name from the query
        /// result. STATUS, TYPE and SETTLEMENT_MODE pass each cell value through a ResourceUtils
        /// lookup before it is written.
        /// </summary>
        public void Export()
        {
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            var list = new List<ExcelGridTextColumn>();
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientState"), "STATUS",
                delegate (object value)
                {
                    return ResourceUtils.Status("Client", value);
                }));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientType"), "TYPE",
               delegate (object value)
               {
                   return ResourceUtils.Enum("ClientType", value);
               }));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE",
              delegate (object value)
              {
                  return ResourceUtils.Enum("BillingMode", value);
              }));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountPeriod"), "PAYDAYS"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.LineOfCredit"), "CREDIT_LIMIT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalArrearageFee"), "TOTAL_AMOUNT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalAmountOfNoPayBill"), "BILL_AMOUNT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalArrearsTwo"), "TOTAL_ARREARS_TWO"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalArrears"), "TOTAL_ARREARS"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerBalance"), "AMOUNT"));
            list.Add(new ExcelGridTextColumn(Language.Get("Lang.UpdateTime"), "UPDATE_DATE"));
            var win = new Common.Export.ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = list;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.ClientAmount");
            // Show is modeless, so the export window opens alongside the inquiry screen without
            // blocking it.
            win.Show();
        }

        /// <summary>
        /// Collects the ID value of every row whose IsSelected is true, asks for confirmation, and
        /// posts a JSON array of id objects. For example, rows 5 and 9 give [{"id":5},{"id":9}]. On
        /// success the method shows a toast and reruns Query. On failure it appends the server
        /// message to the localized failure text.
        /// </summary>
        public void Delete()
        {
            try
            {
                // bool.Parse reads the cell's text and throws if IsSelected is DBNull or anything
                // other than True or False. A null DataTable also throws here. The outer catch
                // shows either error as a message.
                var deleteList =DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (deleteList.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.User"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel,MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var data = new List<object> { };
                        foreach (string item in deleteList)
                        {
                            var obj = new Dictionary<string, long>();
                            // long.Parse throws on an ID that is not an integer. This loop sits
                            // outside the inner try, so that exception reaches the outer catch.
                            obj.Add("id", long.Parse(item.ToString()));
                            data.Add(obj);
                        }

                        try
                        {
                            //参数提交到服务器
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                            var result = DataRequest.Post<int?>("/user/delete", json, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                this.Query();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }

                        }
                        catch (Exception exc)
                        {
                            System.Windows.MessageBox.Show(exc.Message);
                            return;
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }

    
}
