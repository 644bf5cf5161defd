/*
 * Backs a dialog that edits a client's settlement mode, payment days and credit limit. Id must be
 * set before Query loads those fields into the Data dictionary. Update posts the edited values
 * back and, on success, closes the window with a true result. The constructor reads the
 * W_ClientBalance permission once and exposes it both as a flag and as the text Visible or
 * Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Common.Utils;
using TELREBEX.Base.Utils;
using TELREBEX.Base.Data;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels
{
    public class SetCreditLineViewModel : NotificationObject
    {
        private bool _isDisplayM;
        private string _clientBalanceAuth;
        private int? _id;
        private string _clientName;
        private Dictionary<string, object> _data;

        public DelegateCommand QueryCommand { get; set; }

        public DelegateCommand<Window> UpdateCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public bool IsDisplayM {
            get { return _isDisplayM; }
            set { _isDisplayM = value;this.RaisePropertyChanged("IsDisplayM"); }
                }
        public string ClientBalanceAuth {
            get { return _clientBalanceAuth; }
            set { _clientBalanceAuth = value; this.RaisePropertyChanged("ClientBalanceAuth"); }
        }
        public int? Id {
            get { return _id; }
            set { _id = value; this.RaisePropertyChanged("Id"); }
        }
        public string ClientName { get => _clientName; set { _clientName = value; this.RaisePropertyChanged("ClientName"); } }
        public Dictionary<string, object> Data { get => _data; set { _data = value; this.RaisePropertyChanged("Data"); } }

        public SetCreditLineViewModel()
        {
            IsDisplayM = Common.UserPermition.HasPermition("W_ClientBalance");
            // The permission is checked only here, so a permission change takes effect on the next
            // window that is created.
            if (IsDisplayM)
            {
                ClientBalanceAuth = "Visible";
            }
            else
            {
                ClientBalanceAuth = "Collapsed";
            }
            this.QueryCommand = new DelegateCommand(Query);
            this.UpdateCommand = new DelegateCommand<Window>(update);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        /// <summary>
        /// Loads one client row by Id through a positional parameter. Update later reads
        /// SETTLEMENT_MODE, CREDIT_LIMIT and PAYDAYS from this dictionary by those upper-case
        /// names. On an exception, Data keeps its previous value and the error is shown.
        /// </summary>
        public void Query()
        {
            try
            {
                string pr_sql = @"
                                 select
		                                c. id as clientid,
		                                c. name as clientname,
		                                c.settlement_mode,
                                        c.paydays,
		                                c.credit_limit
		                                from t_client c where c.id=?";

                Data = DataRequest.QueryDictionary(pr_sql,new object[] { this.Id },true );
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Does nothing until Query has filled Data. The credit limit is sent as a string and
        /// paydays as a nullable int, for example
        /// {"id":7,"settlement_mode":"…","credit_limit":"5000","paydays":30}. A key missing from
        /// Data throws KeyNotFoundException, which is shown as a message.
        /// </summary>
        public void update(Window win) {
            if (Data != null)
            {
                try
                {
                    string json = JsonConvert.SerializeObject(new
                    {
                        id = Converter.Convert<int?>(this.Id),
                        settlement_mode = Converter.Convert< string>(this.Data["SETTLEMENT_MODE"]),                    
                        credit_limit = Converter.Convert<string>(this.Data["CREDIT_LIMIT"]),
                        paydays = Converter.Convert<int?>(this.Data["PAYDAYS"])
                    });
                    var result = DataRequest.Post<int?>("/client/update", json, 300000);
                    if (result.Status == "success")
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult closes the dialog and makes the caller's ShowDialog
                        // return true. The balance inquiry's CreditLine uses that result to rerun
                        // its query.
                        win.DialogResult = true;
                    }
                    else
                    {
                        // A failed update shows only the generic localized text and leaves the
                        // dialog open for another attempt.
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
        }

        public void CloseWindown(Window win) {
            win.Close();
        }
    }
  
}
