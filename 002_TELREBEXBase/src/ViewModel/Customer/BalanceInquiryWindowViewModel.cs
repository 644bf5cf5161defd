/*
 * Backs a balance-inquiry dialog for one client. The view sets Id, then QueryCommand reads the
 * client's name and credit limit from the database and asks the server for the balance of that
 * client's payment account. CancelCommand closes the dialog. Query must run after Id is set,
 * because Id is the only input to both lookups.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class BalanceInquiryWindowViewModel : NotificationObject
    {
        private int? _id;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }
        private string _clientName;
        public string ClientName { get { return _clientName; } set { _clientName = value; RaisePropertyChanged("ClientName"); } }
        private decimal? _accountBalance;
        public decimal? AccountBalance { get { return _accountBalance; } set { _accountBalance = value; RaisePropertyChanged("AccountBalance"); } }
        private decimal? _creditLimit;
        public decimal? CreditLimit { get { return _creditLimit; } set { _creditLimit = value; RaisePropertyChanged("CreditLimit"); } }
        private decimal? _remainingAmount;
        public decimal? RemainingAmount { get { return _remainingAmount; } set { _remainingAmount = value; RaisePropertyChanged("RemainingAmount"); } }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public BalanceInquiryWindowViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        public void Query()
        {
            try
            {
                // Joins each client to its payment rows, keeps only rows whose bill_type is null
                // and binds Id to the single placeholder; a client with no such payment row
                // returns nothing.
                string sql = @"
                              select o.name, o.credit_limit, p.pay_account, o.id
                              from t_client o
                             inner join t_client_payment p
                             on o.id = p.client_id  where p.bill_type is null
                             and o.id=?";

                // The result is read below with upper-case column keys. A null or empty result
                // skips the whole update, so values shown from an earlier query stay as they were.
                Dictionary<string, dynamic> row = DataRequest.QueryDictionary(sql, new dynamic[] { Id }, true);
                if (row != null && row.Count > 0)
                {
                    ClientName = Converter.Convert<string>(row["NAME"]);
                    CreditLimit = Converter.Convert<decimal?>(row["CREDIT_LIMIT"]);

                    // The server call takes ID and PAY_ACCOUNT from the returned row rather than
                    // the Id property and sends them as a JSON object with clientId and
                    // payAccount.
                    var param = new { clientId = Converter.Convert<int?>(row["ID"]), payAccount = Converter.Convert<string>(row["PAY_ACCOUNT"]) };
                    string json = JsonConvert.SerializeObject(param);
                    Result<decimal?> result = DataRequest.Post<decimal?>("/order/chargeback/findPayAccount", json, 300000);
                    if (result.Status == "success")
                    {
                        AccountBalance = Converter.Convert<decimal?>(result.Data);
                    }
                    else
                    {
                        // Any non-success status shows a balance of zero instead of the previous
                        // value; a thrown error skips this step and goes to the catch below.
                        AccountBalance = Converter.Convert<decimal?>(0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Cancel(Window win)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return false.
            win.DialogResult = false;
        }
    }
}
