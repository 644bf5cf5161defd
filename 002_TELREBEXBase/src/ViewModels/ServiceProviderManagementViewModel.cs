/*
 * Maintains service provider records through a searchable grid (Data) and edit fields bound to the
 * current row. Query and Search fill BaseSql's {0} slot with a where clause, load the result,
 * select index 0 and call SelectionChange, which copies Row into the edit fields or clears them.
 * Save posts those fields to /serviceProvider/add when Id is null or 0, and to
 * /serviceProvider/update otherwise. Add only inserts a local placeholder row, so a new provider
 * reaches the server only through Save. Delete posts the ids of ticked rows; Import and
 * BalanceDetail open modal windows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.FC;
using TELREBEX.Base.Views.Sys;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels
{
    public class ServiceProviderManagementViewModel : NotificationObject
    {
        private Visibility _isVisi;

        public Visibility IsVisi
        {
            get { return _isVisi; }
            set
            {
                _isVisi = value;
                this.RaisePropertyChanged("IsVisi");
            }
        }

        /// <summary>
        /// Holds the string "Visible" or "Collapsed", chosen once in the constructor from the
        /// W_ServiceProvider permission and not re-evaluated afterwards.
        /// </summary>
        private string _serviceProviderAuth;
        public string ServiceProviderAuth
        {
            get { return _serviceProviderAuth; }
            set
            {
                _serviceProviderAuth = value;
                this.RaisePropertyChanged("ServiceProviderAuth");
            }
        }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand BalanceDetailCommand { get; private set; }

        /// <summary>
        /// Runs SelectionChange, which copies the current Row into the edit fields.
        /// </summary>
        public DelegateCommand SelectionChangeCommand { get; private set; }

        /// <summary>
        /// Points at Search after construction; callers pass in the search text.
        /// </summary>
        public Action<string> SearchAction { get; set; }

        /// <summary>
        /// Template with one {0} slot for a where clause, and Query and Search each supply one that
        /// begins with "where". Names are ordered by Oracle's nlssort pinyin collation, so Chinese
        /// names sort by pronunciation.
        /// </summary>
        public string BaseSql { get; set; }

        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Set to 0 after each load and after Add, so the first row, including a newly added one,
        /// becomes the selection.
        /// </summary>
        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Decides Save's path: null or 0 adds a new provider, and any other value updates the
        /// record with that id.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string _address;

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                this.RaisePropertyChanged("Address");
            }
        }

        private string _contact;

        public string Contact
        {
            get { return _contact; }
            set
            {
                _contact = value;
                this.RaisePropertyChanged("Contact");
            }
        }

        private string _phone;

        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                this.RaisePropertyChanged("Phone");
            }
        }

        private string _account;

        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        private string _website;

        public string WebSite
        {
            get { return _website; }
            set
            {
                _website = value;
                this.RaisePropertyChanged("WebSite");
            }
        }

        public string _cooperationstate;

        public string CooperationState
        {
            get { return _cooperationstate; }
            set
            {
                _cooperationstate = value;
                this.RaisePropertyChanged("CooperationState");
            }
        }

        private decimal? _discount;

        public decimal? Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                this.RaisePropertyChanged("Discount");
            }
        }

        private string _memo;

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
        /// Wires the commands and the search delegate but loads no data, so the grid stays empty
        /// until Query or Search runs.
        /// </summary>
        public ServiceProviderManagementViewModel()
        {
            IsVisi = Visibility.Visible;
            if (UserPermition.HasPermition("W_ServiceProvider"))
            {
                ServiceProviderAuth = "Visible";
            }
            else
            {
                ServiceProviderAuth = "Collapsed";
            }
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand(Save);
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            ImportCommand = new DelegateCommand(Import);
            BalanceDetailCommand = new DelegateCommand(BalanceDetail);
            SelectionChangeCommand = new DelegateCommand(SelectionChange);
            SearchAction = Search;
            BaseSql = @"select * from t_service_provider t {0} order by nlssort(t.name,'nls_sort=schinese_pinyin_m')";
        }

        public void Query()
        {
            try
            {
                // "where 1=1" fills the slot with a clause that matches every row, so one template
                // serves both the full list and the filtered search.
                var sql = string.Format(BaseSql, "where 1=1");

                Data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                // SelectionChange reads Row, so the edit fields follow whichever row is current at
                // this point, or are cleared when Row is null.
                SelectedIndex = 0;
                SelectionChange();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Creates an unsaved row at the top. ID "0" is the value Save treats as a new record,
        /// COOPERATION_STATUS defaults to 1, and the name to the localized new-item text. Nothing
        /// is sent to the server here.
        /// </summary>
        public void Add()
        {
            var r = Data.NewRow();
            r["Name"] = Language.Get("Lang.NewItem");
            r["ID"] = "0";
            r["COOPERATION_STATUS"] = 1;
            Data.Rows.InsertAt(r, 0);
            SelectedIndex = 0;
        }

        public void Delete()
        {
            try
            {
                // Rows are picked by their IsSelected tick, not by the current Row. bool.Parse
                // throws on anything other than a True/False text, and the outer catch reports
                // that.
                var query = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (query.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.ServiceProvider"),
                            Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) ==
                        MessageBoxResult.OK)
                    {
                        // Builds a JSON array of single-key objects; for example, ticked IDs 3 and
                        // 7 give [{"id":3},{"id":7}]. del keeps the same rows so they can be
                        // removed once the server confirms.
                        List<object> ids = new List<object>();
                        List<DataRow> del = new List<DataRow>();
                        foreach (var row in query)
                        {
                            Dictionary<string, long> id = new Dictionary<string, long>();
                            id.Add("id", long.Parse(row["ID"].ToString()));
                            ids.Add(id);
                            del.Add(row);
                        }

                        try
                        {
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(ids);
                            var result = DataRequest.Post<int?>("/serviceProvider/delete", json);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // Rows are removed locally only after success, so a failed request
                                // leaves the grid unchanged.
                                foreach (var row in del)
                                {
                                    Data.Rows.Remove(row);
                                }

                                // Assigning a fresh copy of the table raises the Data change
                                // notification, which removing rows alone does not do.
                                Data = Data.DefaultView.ToTable();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception e)
                        {
                            // Request errors end Delete here; errors while collecting the rows
                            // fall to the outer catch.
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Chooses between add and update from Id alone. The values sent always come from the edit
        /// fields, not from the grid row.
        /// </summary>
        public void Save()
        {
            if (Id == null || Id == 0)
            {
                var model = new
                {
                    name = Name.Convert<string>(),
                    address = Address.Convert<string>(),
                    contact = Contact.Convert<string>(),
                    phone = Phone.Convert<string>(),
                    account = Account.Convert<string>(),
                    website = WebSite.Convert<string>(),
                    password = Password.Convert<string>(),
                    cooperationState = CooperationState.Convert<string>(),
                    discount = Discount.Convert<decimal?>(),
                    memo = Memo.Convert<string>(),
                };
                // Only the add path requires a non-blank name.
                if (string.IsNullOrWhiteSpace(model.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ServiceProvider"));
                    return;
                }

                var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                var result = DataRequest.Post<int?>("/serviceProvider/add", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Reloads the whole list, replacing any placeholder row from Add with what the
                    // server now holds, and reselects the first row.
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
            else
            {
                // The update payload carries the same fields as the add payload, plus id and a
                // constant sid of 1.
                var model = new
                {
                    id = Id.Convert<int?>(),
                    sid = 1,
                    name = Name.Convert<string>(),
                    address = Address.Convert<string>(),
                    contact = Contact.Convert<string>(),
                    phone = Phone.Convert<string>(),
                    account = Account.Convert<string>(),
                    website = WebSite.Convert<string>(),
                    password = Password.Convert<string>(),
                    cooperationState = CooperationState.Convert<string>(),
                    discount = Discount.Convert<decimal?>(),
                    memo = Memo.Convert<string>(),
                };
                if (model.id == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ServiceProvider"));
                    return;
                }

                var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                var result = DataRequest.Post<int?>("/serviceProvider/update", json);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // The edit values are written back into Row so the grid shows them without a
                    // reload. The nullable CooperationState and Discount are stored as
                    // DBNull.Value when null, because a DataRow column does not accept a C# null.
                    Row["NAME"] = Name;
                    Row["ACCOUNT"] = Account;
                    Row["PASSWORD"] = Password;
                    Row["WEBSITE"] = WebSite;
                    Row["ADDRESS"] = Address;
                    Row["COOPERATION_STATUS"] = (object)CooperationState ?? DBNull.Value;
                    Row["CONTACT"] = Contact;
                    Row["PHONE"] = Phone;
                    Row["MEMO"] = Memo;
                    Row["DISCOUNT"] = (object)Discount ?? DBNull.Value;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
        }

        /// <summary>
        /// Requires a current Row. The dialog's view model receives that row's ID and NAME before
        /// ShowDialog, which blocks until the window closes.
        /// </summary>
        public void BalanceDetail()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }

            ServiceProviderPayDetail serviceProviderBalance = new ServiceProviderPayDetail();
            (serviceProviderBalance.DataContext as ServiceProviderPayDetailViewModel).ServiceId =
                Row["ID"].Convert<int?>();
            (serviceProviderBalance.DataContext as ServiceProviderPayDetailViewModel).ServiceName =
                Row["NAME"].Convert<string>();
            serviceProviderBalance.ShowDialog();
        }

        /// <summary>
        /// Copies the current Row into the edit fields that Save later sends. With no Row, every
        /// field is reset to null, which puts Save on the add path.
        /// </summary>
        public void SelectionChange()
        {
            if (Row != null)
            {
                Id = Row["ID"].Convert<int?>();
                Name = Row["NAME"].Convert<string>();
                Address = Row["ADDRESS"].Convert<string>();
                Contact = Row["CONTACT"].Convert<string>();
                Phone = Row["PHONE"].Convert<string>();
                Account = Row["ACCOUNT"].Convert<string>();
                WebSite = Row["WEBSITE"].Convert<string>();
                Password = Row["PASSWORD"].Convert<string>();
                CooperationState = Row["COOPERATION_STATUS"].Convert<string>();
                Discount = Row["DISCOUNT"].Convert<decimal?>();
                Memo = Row["MEMO"].Convert<string>();
            }
            else
            {
                Id = null;
                Name = null;
                Address = null;;
                Contact = null;;
                Phone = null;;
                Account = null;;
                WebSite = null;;
                Password = null;;
                CooperationState = null;;
                Discount = null;;
                Memo = null;;
            }
        }

        /// <summary>
        /// Empty text lists every provider; otherwise the name may match anywhere. Single quotes
        /// are doubled so the text stays inside the SQL literal; for example, a'b becomes like
        /// '%a''b%'.
        /// </summary>
        public void Search(string str)
        {
            string where = "";
            if (string.IsNullOrEmpty(str))
            {
                where = "where 1=1";
            }
            else
            {
                where = string.Format(@"where t.name like '%{0}%'", str.Replace("'", "''"));
            }

            try
            {
                var sql = string.Format(BaseSql, where);
                Data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                SelectedIndex = 0;
                SelectionChange();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Reloads after the import window closes, whatever its result, so imported providers
        /// appear in the grid.
        /// </summary>
        public void Import()
        {
            ServiceProviderImportWindow win = new ServiceProviderImportWindow()
            {
            };
            win.ShowDialog();
            Query();
        }
    }
}
