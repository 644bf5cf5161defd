/*
 * Backs the client discount list. Query builds a filtered select from the client name, the manager
 * name and the user's permission, then runs it on a BackgroundWorker and shows at most the 5000
 * newest lines. The constructor runs Query once, so the list loads unfiltered when it opens. Row
 * is the grid's current line, which AccountBalance uses to open the balance window for that line's
 * client. Delete works on every line whose IsSelected column is checked and reloads the list after
 * the server call succeeds, and IsSelectAll checks or clears all loaded lines at once.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Views.Customer;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class CustomerDiscountManagementViewModel : NotificationObject
    {
        public CustomerDiscountManagementViewModel()
        {
            this.ClientDiscountAuth = "Visible";
            this.QueryCommand = new DelegateCommand(Query);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.AddCommand = new DelegateCommand(Add);
            this.UpdateCommand = new DelegateCommand(Update);
            this.ClientCommand = new DelegateCommand(Client);
            this.AccountBalanceCommand = new DelegateCommand(AccountBalance);
            // Runs the query as soon as the view model is created, before any filter has been
            // entered, so the first load uses only the permission filter.
            this.QueryCommand.Execute();
        }

        #region field
        private bool _isDisplayM;
        private string _clientDiscountAuth;
        private bool _isArrears;
        private int? _clientId;
        private string _clientName;
        private string _managerMent;
        private string _settlerName;
        private bool _isLoading;

        private DataTable _dataTable;
        private DataRowView _row;

        #endregion

        #region property
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand AccountBalanceCommand { get; private set; }
        public bool IsDisplayM
        {
            get { return this._isDisplayM; }
            set
            {
                this._isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }
        public string ClientDiscountAuth
        {
            get { return this._clientDiscountAuth; }
            set
            {
                this._clientDiscountAuth = value;
                RaisePropertyChanged("ClientDiscountAuth");
            }
        }
        public bool IsArrears
        {
            get { return this._isArrears; }
            set
            {
                this._isArrears = value;
                RaisePropertyChanged("IsArrears");
            }
        }
        public int? ClientId
        {
            get { return this._clientId; }
            set
            {
                this._clientId = value; RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get { return this._clientName; }
            set
            {
                this._clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public string ManagerMent
        {
            get { return this._managerMent; }
            set
            {
                this._managerMent = value;
                RaisePropertyChanged("ManagerMent");
            }
        }
        public string SettlerName
        {
            get { return this._settlerName; }
            set
            {
                this._settlerName = value; RaisePropertyChanged("SettlerName");
            }
        }
        public bool IsLoading
        {
            get { return this._isLoading; }
            set
            {
                this._isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataTable DataTable
        {
            get { return this._dataTable; }
            set
            {
                this._dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        public DataRowView Row
        {
            get { return this._row; }
            set
            {
                this._row = value;
                RaisePropertyChanged("Row");
            }
        }
       
        /// <summary>
        /// Starts as false. A null value stands for a mixed state and leaves the rows untouched.
        /// </summary>
        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get
            {
                return this._IsSelectAll;

            }
            set
            {
                this._IsSelectAll = value;
                // Setting true or false writes that value into IsSelected on every loaded row;
                // setting null, or having no table yet, changes no rows but still sends the
                // notification.
                if (this._IsSelectAll.HasValue && this.DataTable != null)
                {
                    foreach (DataRow r in this.DataTable.Rows)
                    {
                        r["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }
        #endregion

        #region Command Event
        /// <summary>
        /// Only fills ClientId and ClientName from the picker and does not run Query, so the list
        /// changes the next time the user queries.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow clientWin = new ClientSelectWindow();
            if (clientWin.ShowDialog() == true)
            {
                this.ClientId = clientWin.ClientId;
                this.ClientName = clientWin.ClientName;
            }
        }

        public void AccountBalance()
        {
            int? clientId = null;
            if (this.Row != null)
            {
                // The balance window's view model gets the client id, payment account and address
                // from the current line; Query's select supplies those columns.
                clientId = Converter.Convert<int?>(this.Row["client_id"]);
                AccountBalanceWindow balanceWin = new AccountBalanceWindow();
                (balanceWin.DataContext as AccountBalanceViewModel).ClientId = clientId;
                (balanceWin.DataContext as AccountBalanceViewModel).PaymentAccount = Converter.Convert<string>(this.Row["PAY_ACCOUNT"]);
                (balanceWin.DataContext as AccountBalanceViewModel).ClientAddress = Converter.Convert<string>(this.Row["ADDRESS"]);
                // A true dialog result reloads the list so that changes made in the balance window
                // appear.
                if (balanceWin.ShowDialog() == true)
                {
                    Query();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // When the name is empty the id is dropped too, so clearing the name box removes the
            // client filter.
            if (string.IsNullOrEmpty(this.ClientName))
            {
                this.ClientId = null;
            }
            // Parameters are added in the same order as their fragments are appended, because the
            // ? placeholders are positional.
            List<object> parameters = new List<object>();
            try
            {
                var whereSql = "";
                // Because of the reset above, this holds exactly when ClientName has text. The
                // filter then binds the name, not the id; for example, abc matches every client
                // whose name contains abc.
                if (this.ClientId.HasValue || !string.IsNullOrEmpty(this.ClientName))
                {
                    // Each fragment begins with and, so it follows the where 1 = 1 in the select.
                    // The || concatenation wraps the bound value in wildcards.
                    whereSql += string.Format("and c.name  like '%'||?||'%'");
                    parameters.Add(ClientName);
                }
                if (!string.IsNullOrEmpty(this.ManagerMent))
                {
                    whereSql += string.Format("and c.manager_name like'%'||?||'%'");
                    parameters.Add(ManagerMent);
                }
                // Users with the Q_Client permission see only clients whose manager name equals
                // their own Name application property. This adds to the manager-name filter above
                // and does not replace it.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    whereSql += $"and c.manager_name=? ";
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }

                // The lines are sorted inside the subquery and cut by rownum outside it, because
                // Oracle numbers rows before an ORDER BY in the same select; this keeps the 5000
                // most recent lines rather than any 5000.
                var sql = string.Format(@" select * from
                                            (
                                            select
                                            t.id,
                                            t.client_id,
                                            t.express_model_id,
                                            t.discount0 * 100 as discount0,
                                            t.discount1 * 100 as discount1,
                                            t.discount2 * 100 as discount2,
                                            t.create_user,
                                            t.create_date,
                                            t.modify_user,
                                            t.modify_date,
                                            t.status,
                                            t.memo,
                                            m.name express_model_name,
                                            c.name client_name,
                                            c.manager_name,
                                            c.address,
                                            c.pay_account
                                       from t_client_discount t    
                                       left join T_PRODUCT_CHANNEL m
                                         on t.express_model_id = m.id
                                       left join t_client c
                                         on t.client_id = c.id 
                                       where 1 = 1 {0} order by t.create_date desc
                                            )
                                      where rownum <= 5000", whereSql);
                if (!string.IsNullOrEmpty(sql))
                {
                    // The bound table is cleared on the UI thread, before the worker starts.
                    this.DataTable?.Clear();
                    // DoWork runs on a pool thread. RunWorkerCompleted runs back on the UI thread
                    // that called RunWorkerAsync, and the result is bound there.
                    BackgroundWorker bgWorker = new BackgroundWorker();
                    bgWorker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            this.IsLoading = true;
                            // The added IsSelected column is what Delete and IsSelectAll read and
                            // write.
                            DataTable dt = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bgWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        // If the query threw, e.Result was never set, so DataTable becomes null
                        // and the grid is empty.
                        this.DataTable = e.Result as DataTable;
                        IsLoading = false;
                    };
                    bgWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Update()
        {
            if (this.Row == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.PleaseCheckTheSata"));
                return;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            // Collects the ID text of each checked line. With no table loaded the list is empty,
            // and the user is asked to select data.
            List<string> ids = this.DataTable?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList() ?? new List<string>();

            if (ids.Count > 0)
            {
                // Nothing is sent unless the user confirms with OK.
                if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Discount"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    try
                    {
                        // The IDs are sent as strings in a JSON array named ids.
                        var param = new { ids = ids };
                        string json = JsonConvert.SerializeObject(param);
                        Result<int?> result = DataRequest.Post<int?>("/client/discount/delete", json, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // On success the list reloads with the current filters, in the
                            // background like any other Query.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        #endregion
    }
}
