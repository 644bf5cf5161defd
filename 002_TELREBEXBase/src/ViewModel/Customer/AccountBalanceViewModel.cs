/*
 * Queries a customer's account balance from the server and exposes it for binding. Query, run
 * through QueryCommand, sends ClientId and PaymentAccount as JSON to "/fm/findPayAccount". When
 * the reply's status is "success", it copies the returned data into AccountBalance. Nothing is
 * sent while ClientId is null, and failures are shown in a message box instead of being thrown to
 * the caller.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class AccountBalanceViewModel : NotificationObject
    {
        #region 属性
        private int? _clientId;
        /// <summary>
        /// 客户id
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged(() => ClientId);
            }
        }

        private string _accountBalance;
        /// <summary>
        /// 账户余额
        /// </summary>
        public string AccountBalance
        {
            get { return _accountBalance; }
            set
            {
                _accountBalance = value;
                RaisePropertyChanged(() => AccountBalance);
            }
        }

        private string _paymentAccount;
        /// <summary>
        /// 客户已付账款
        /// </summary>
        public string PaymentAccount
        {
            get { return _paymentAccount; }
            set 
            {
                _paymentAccount = value;
                RaisePropertyChanged(() => PaymentAccount);
            }
        }

        private string _clientAddress;
        /// <summary>
        /// 仓库地址
        /// </summary>
        public string ClientAddress
        {
            get { return _clientAddress; }
            set 
            {
                _clientAddress = value;
                RaisePropertyChanged(() => ClientAddress);
            }
        }
        #endregion

        #region 命令
        public DelegateCommand QueryCommand { get; private set; }
        #endregion

        #region 构造函数
        public AccountBalanceViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }
        #endregion

        public void Query()
        {
            try
            {

                // Without a client id the query is skipped silently, and AccountBalance keeps
                // whatever value it had.
                if (ClientId != null)
                {
                    // A null PaymentAccount is sent as an empty string; for example ClientId 5
                    // with no payment serializes to {"clientId":"5","payAccount":""}.
                    Dictionary<string, string> param = new Dictionary<string, string>()
                    {
                         {"clientId",ClientId.ToString()},
                         {"payAccount",PaymentAccount==null ? "" :PaymentAccount}
                    };
                    string paramJson = JsonConvert.SerializeObject(param);
                    Result<string> result = DataRequest.Post<string>("/fm/findPayAccount", paramJson, 300000);
                    // Any status other than "success" leaves AccountBalance at its previous value
                    // and shows no message.
                    if (result.Status == "success")
                    {
                        AccountBalance = result.Data.ToString();
                        // Assigning PaymentAccount to itself keeps its value but raises its change
                        // notification again.
                        PaymentAccount = PaymentAccount;  //已付账款
                    }
                }
            }
            catch (Exception ex)
            {

                // Errors from the request or from reading result.Data are caught here and shown
                // after the prefix text.
                MessageBox.Show("查询失败\r\n" + ex.Message);
            }
        }
    }
}
