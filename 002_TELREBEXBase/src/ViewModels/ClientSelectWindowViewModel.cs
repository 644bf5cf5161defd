/*
 * Backs a client picker dialog. Loading fetches the whole client list, keeps the clients that
 * match the keyword, and fills a DataTable built from a fixed column template. OK copies the
 * chosen rows onto the ClientSelectWindow and closes it with a true dialog result. Loading and
 * filtering share one method that runs on a BackgroundWorker, and IsLoading stays true while the
 * table is rebuilt. The IsSelected and IsVisible columns start false for every row, and OK reads
 * them back to decide what was picked.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using TELREBEX.Base.Data;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Views.WIN;
using Common.Utils;

namespace TELREBEX.Base.ViewModels
{
    public class ClientSelectWindowViewModel : NotificationObject
    {
        private DelegateCommand _loadedCommand;
        private DelegateCommand _filterCommand;
        private DelegateCommand<ClientSelectWindow> _okCommand;
        private DelegateCommand<ClientSelectWindow> _cancelCommand;

        public DelegateCommand LoadedCommand
        {
            get
            {
                return _loadedCommand;
            }
            private set
            {
                _loadedCommand = value;
            }
        }

        public DelegateCommand FilterCommand
        {
            get { return _filterCommand; }
            private set { _filterCommand = value; }
        }

        public DelegateCommand<ClientSelectWindow> OKCommand
        {
            get { return _okCommand; }
            private set { _okCommand = value; }
        }

        public DelegateCommand<ClientSelectWindow> CancelCommand
        {
            get { return _cancelCommand; }
            private set { _cancelCommand = value; }
        }

        private DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set { _data = value; this.RaisePropertyChanged("Data"); }
        }

        private string _keyWords;

        public string KeyWords
        {
            get { return _keyWords; }
            set { _keyWords = value; this.RaisePropertyChanged("KeyWords"); }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; this.RaisePropertyChanged("IsLoading"); }
        }

        /// <summary>
        /// Column schema for the grid. Loaded clones it for each rebuild, which copies the
        /// structure but no rows. OK iterates it when Data is still null, which yields no rows.
        /// </summary>
        private DataTable _template;

        public ClientSelectWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            // Filtering reuses Loaded, so every filter fetches the full client list again and
            // reapplies KeyWords instead of narrowing the current table.
            FilterCommand = new DelegateCommand(Loaded);
            OKCommand = new DelegateCommand<ClientSelectWindow>(OK);
            CancelCommand = new DelegateCommand<ClientSelectWindow>(Cancel);
            _template = new DataTable();
            _template.Columns.Add("ID", typeof(int));
            _template.Columns.Add("NAME", typeof(string));
            _template.Columns.Add("EMAIL", typeof(string));
            _template.Columns.Add("MOBLIE_PHONE", typeof(string));
            _template.Columns.Add("MANAGER_NAME", typeof(string));
            _template.Columns.Add("CREATE_DATE", typeof(string));
            _template.Columns.Add("IsSelected", typeof(bool));
            _template.Columns.Add("IsVisible", typeof(bool));
        }

        public void Loaded()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                try
                {
                   
                    this.IsLoading = true;
                    var data = this._template.Clone();
                    Data.Client clients = new Data.Client();
                    clients.Optional = true;
                    var clientList =clients .ProvideValue();
                    // A null keyword becomes an empty string and surrounding spaces are trimmed. A
                    // blank query keeps every client.
                    var query = KeyWords==null?"":KeyWords.Trim();
                    foreach (var client in clientList)
                    {
                        var name = client.Name ?? "";
                        var email = client.Email ?? "";
                        var motify_phone = client.MobilePhone ?? "";
                        var managerName = client.ManagerName ?? "";
                        // A client matches when the query appears in its name, email, mobile phone
                        // or manager name. The test is a case-sensitive, culture-aware IndexOf, so
                        // query "Li" matches "Li Wei" but not "li wei". Null fields were replaced
                        // with empty strings above, so IndexOf never receives null.
                        if (string.IsNullOrWhiteSpace(query) ||
                            name.IndexOf(query) >= 0 || email.IndexOf(query) >= 0 ||
                            motify_phone.IndexOf(query) >= 0 || managerName.IndexOf(query) >= 0)
                        {
                            var row = data.NewRow();
                            // A client without an Id is stored as 0 rather than DBNull.
                            row["ID"] = client.Id.HasValue ? client.Id : 0;
                            row["NAME"] = client.Name;
                            row["EMAIL"] = client.Email;
                            row["MOBLIE_PHONE"] = client.MobilePhone;
                            row["MANAGER_NAME"] = client.ManagerName;
                            // The creation date is stored as text in yyyy-MM-dd HH:mm:ss form, or
                            // as an empty string when it is missing.
                            row["CREATE_DATE"] = client.CreateDate.HasValue ? client.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "";
                            row["IsSelected"] = false;
                            row["IsVisible"] = false;
                            data.Rows.Add(row);
                        }
                    }
                    // The table is assigned once, after it is filled, so bindings see one complete
                    // change instead of one update per row.
                    this.Data = data;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            };
            // This handler runs after DoWork ends, even when DoWork caught an exception and showed
            // it, so the loading flag is cleared every time.
            bw.RunWorkerCompleted += (sender, e) =>
            {
                this.IsLoading = false;
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Builds three parallel lists of id, client name and manager name that share the same
        /// index for each client. Every row ticked in IsSelected is taken. Only if none is ticked
        /// does the method fall back to the first row whose IsVisible is true. The first entry then
        /// fills ClientId, ClientName and ManagerName. When nothing is chosen those are set to
        /// null, and the dialog still returns true.
        /// </summary>
        public void OK(ClientSelectWindow win)
        {
            win.MultipleClientId = new List<int?>();
            win.MultipleClientName = new List<string>();
            win.MultipleManagerName = new List<string>();
            foreach (DataRow dr in (Data ?? _template).Rows)
            {
                var id = Converter.Convert<int?>(dr["ID"]);
                var client_name = Converter.Convert<string>(dr["NAME"]) ?? "";
                var manager_name = Converter.Convert<string>(dr["MANAGER_NAME"]) ?? "";
                var IsSelected = Converter.Convert<bool?>(dr["IsSelected"]);
                if (IsSelected != null && IsSelected == true)
                {
                    win.MultipleClientId.Add(id);
                    win.MultipleClientName.Add(client_name);
                    win.MultipleManagerName.Add(manager_name);
                }
            }
            if (win.MultipleClientId.Count == 0)
            {
                foreach (DataRow dr in (Data ?? _template).Rows)
                {
                    var id = Converter.Convert<int?>(dr["ID"]);
                    var client_name = Converter.Convert<string>(dr["NAME"]) ?? "";
                    var manager_name = Converter.Convert<string>(dr["MANAGER_NAME"]) ?? "";
                    var IsVisible = Converter.Convert<bool?>(dr["IsVisible"]);
                    if (IsVisible != null && IsVisible == true)
                    {
                        win.MultipleClientId.Add(id);
                        win.MultipleClientName.Add(client_name);
                        win.MultipleManagerName.Add(manager_name);
                        // The break limits the fallback to a single client.
                        break;
                    }
                }
            }

            if (win.MultipleClientId.Count > 0)
            {
                win.ClientId = win.MultipleClientId[0];
                win.ClientName = win.MultipleClientName[0];
                win.ManagerName = win.MultipleManagerName[0];
            }
            else
            {
                win.ClientId = null;
                win.ClientName = null;
                win.ManagerName = null;
            }
            // Setting DialogResult closes the modal window and makes the caller's ShowDialog
            // return true.
            win.DialogResult = true;
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false. A null window is
        /// ignored.
        /// </summary>
        public void Cancel(Window win)
        {
            try
            {
                if (win != null)
                {
                    win.Close();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

    }
}
