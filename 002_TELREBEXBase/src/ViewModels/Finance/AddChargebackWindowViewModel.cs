/*
 * View model for a dialog that posts a withholding (chargeback) for one waybill. QueryCommand
 * fills the display fields: the order's fee rows, the balance of the chosen pay account, the
 * balances of the client's 1103, WLMS-SEND and INSURE accounts, and the funds each account has
 * left for the waybill. ClientId must be set before querying, and the later steps also read
 * OrderId, PayAccount and WaybillNum. Save needs PayAccount and a confirmation, sends the entered
 * amount and memo to /fm/withhold, and closes the dialog with DialogResult true on success.
 * CloseCommand closes it with false.
 */
namespace TELREBEX.Base.ViewModels.Finance
{
    using Common;
    using Common.Utils;
    using TELREBEX.Base.Data;
    using DataRequest = TELREBEX.Base.DataRequest;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows;

    public class AddChargebackWindowViewModel : NotificationObject
    {
        private int? _billId;
        private int? _clientId;
        private string _clientName;
        private List<long?> _idsLsit;
        private long? _orderId;
        private string _waybillNum;
        private decimal? _accountBalance;
        private string _payAccount;
        private string _memo;
        private decimal? _amount;
        /// <summary>
        /// Bound to QueryPayAccount, which does nothing while ClientId is null.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public int? BillId
        {
            get { return _billId; }
            set { _billId = value; RaisePropertyChanged("BillId");}
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _damagesBalance = "0";
        /// <summary>
        /// Balance of the client's 1103 account. It holds whatever QueryBalance returns, so besides
        /// a number it can hold the not-opened text or an error string.
        /// </summary>
        public string DamagesBalance
        {
            get { return _damagesBalance; }
            set { _damagesBalance = value; RaisePropertyChanged("DamagesBalance"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _mainBalance = "0";
        public string MainBalance
        {
            get { return _mainBalance; }
            set { _mainBalance = value; RaisePropertyChanged("MainBalance"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _wlmsSendBalance = "0";
        /// <summary>
        /// Balance of the WLMS-SEND account, filled the same way as DamagesBalance.
        /// </summary>
        public string WlmsSendBalance
        {
            get { return _wlmsSendBalance; }
            set { _wlmsSendBalance = value; RaisePropertyChanged("WlmsSendBalance"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _insuereBalance = "0";
        /// <summary>
        /// Balance of the INSURE account, filled the same way as DamagesBalance.
        /// </summary>
        public string InsuereBalance
        {
            get { return _insuereBalance; }
            set { _insuereBalance = value; RaisePropertyChanged("InsuereBalance"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _insure = "0";
        /// <summary>
        /// Amount left in the INSURE account for this waybill, taken from the getFunds reply.
        /// </summary>
        public string Insure
        {
            get { return _insure; }
            set { _insure = value; RaisePropertyChanged("Insure"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _wlmsSend = "0";
        public string WlmsSend
        {
            get { return _wlmsSend; }
            set { _wlmsSend = value; RaisePropertyChanged("WlmsSend"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _mainWallet = "0";
        /// <summary>
        /// Takes the AMOUNT of any getFunds entry whose TYPE is not INSURE, 1103 or WLMS-SEND. If
        /// several such entries come back, the last one wins.
        /// </summary>
        public string MainWallet
        {
            get { return _mainWallet; }
            set { _mainWallet = value; RaisePropertyChanged("MainWallet"); }
        }
        /// <summary>
        /// Gets or sets the value of Balance
        /// </summary>
        private string _damages = "0";
        /// <summary>
        /// First set from a pay_type 1 fee row. It is then overwritten when getFunds returns a 1103
        /// entry.
        /// </summary>
        public string Damages
        {
            get { return _damages; }
            set { _damages = value; RaisePropertyChanged("Damages"); }
        }
        public int? ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId");}
        }
        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged("ClientName");}
        }
        public List<long?> IdsLsit
        {
            get { return _idsLsit; }
            set { _idsLsit = value; RaisePropertyChanged("IdsLsit");}
        }
        public long? OrderId
        {
            get { return _orderId; }
            set { _orderId = value; RaisePropertyChanged("OrderId");}
        }
        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum");}
        }
        /// <summary>
        /// Set only when /fm/findPayAccount answers success for ClientId and the current
        /// PayAccount. Otherwise it keeps its earlier value.
        /// </summary>
        public decimal? AccountBalance//账户余额
        {
            get { return _accountBalance; }
            set { _accountBalance = value; RaisePropertyChanged("AccountBalance"); }
        }
        public string PayAccount//支出账户
        {
            get { return _payAccount; }
            set { _payAccount = value; RaisePropertyChanged("PayAccount"); }
        }
        public string Memo//备注
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }
        public decimal? Amount//追缴金额
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged("Amount"); }
        }
        public AddChargebackWindowViewModel()
        {
            QueryCommand = new DelegateCommand(this.QueryPayAccount);

            SaveCommand = new DelegateCommand<Window>(this.Save);
            CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }
        /// <summary>
        /// 关闭窗体命令
        /// </summary>
        /// <param name="win">The win<see cref="Window"/></param>
        public void CloseWindown(Window win)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns false to the
            // caller.
            win.DialogResult = false;
        }
        /// <summary>
        /// Runs its sections in order: fee rows, main balance, the three account balances, then
        /// remaining funds. Any exception is shown in a message box, and the fields already set
        /// keep their values.
        /// </summary>
        private void QueryPayAccount()
        {
            try
            {
                // Every query below filters by ClientId, so nothing is loaded until it is set.
                if (this.ClientId == null)
                {
                    return;
                }
                //根据id查询order_fee表中的数据
                string sqlone = string.Format(@"SELECT t.id, t.pay_type, t.amount, t.description
                                         FROM t_order_fee_receivable t
                                         where t.order_id = '{0}'
                                         ", this.OrderId);
                // The order_id value is formatted into a quoted literal. If OrderId is null, the
                // literal is empty.
                var fee = DataRequest.Query(sqlone, DataColumnUtils.IsSelectedDefaultFalse);
                foreach (DataRow dr in fee.Rows)
                {
                    // Only pay_type 1 rows change state here. Each such row overwrites Damages, so
                    // the last pay_type 1 row wins, and every other pay_type is ignored.
                    if (dr["PAY_TYPE"].ToString() == "1")
                    {
                      
                        this.Damages = dr["AMOUNT"].ToString();
                        continue;
                    }
                    else if (dr["PAY_TYPE"].ToString() == "2")
                    {
                        continue;
                    }
                }

                #region ="账户余额"=
                //2、读取账户余额
                string parm = JsonConvert.SerializeObject(new
                {
                    clientId = this.ClientId,
                    payAccount = this.PayAccount
                });
                // Queries the balance of the account selected in PayAccount. This is separate from
                // the per-type accounts looked up below.
                var result = DataRequest.Post<decimal?>("/fm/findPayAccount", parm, 300000);
                if (result.Status == "success")
                {
                    this.AccountBalance = Common.Utils.Converter.Convert<decimal?>(result.Data);
                }
                #endregion

                #region ="查询当前账户下独立账户的余额"=
                //3、查询当前账户下独立账户（1103异常账户|WLMS-SEND)的余额
                // -1103异常账户
                string accountAibnormal = "";
                //-1103异常账户
                string sql = this.sql("1103");
                var dict2 = DataRequest.QueryDictionary(sql);
                // A null dictionary means the client has no row for this bill type, and the
                // balance field shows the not-opened text instead.
                if (dict2 == null)
                {
                    this.DamagesBalance = Language.Get("Lang.AccountNotOpened");
                }
                else
                {
                    // Every pass reads the same PAY_ACCOUNT key, so accountAibnormal ends up as
                    // that row's account.
                    foreach (var item in dict2)
                    {
                        accountAibnormal = Common.Utils.Converter.Convert<string>(dict2["PAY_ACCOUNT"]);
                    }
                    //获取1103余额
                    this.DamagesBalance = this.QueryBalance(ClientId, accountAibnormal);
                }
                //WLMS-SEND
                sql = this.sql(Language.Get("Lang.WLMS-SEND"));
                // The bill_type here is the localized text for Lang.WLMS-SEND, not a fixed
                // literal.
                var wlms = DataRequest.QueryDictionary(sql);
                if (wlms == null)
                {
                    this.WlmsSendBalance = Language.Get("Lang.AccountNotOpened");
                }
                else
                {
                    // accountAibnormal is reused from the 1103 step. It is overwritten before
                    // QueryBalance reads it in this branch.
                    foreach (var item in wlms)
                    {
                        accountAibnormal = Common.Utils.Converter.Convert<string>(wlms["PAY_ACCOUNT"]);
                    }
                    //获取WLMS-SEND余额
                    this.WlmsSendBalance = this.QueryBalance(ClientId, accountAibnormal);
                }
                //INSURE
                sql = this.sql(Language.Get("Lang.INSURE"));
                // The bill_type here is the localized text for Lang.INSURE.
                var dictInsure = DataRequest.QueryDictionary(sql);
                if (dictInsure == null)
                {
                    InsuereBalance = Language.Get("Lang.AccountNotOpened");
                }
                else
                {
                    foreach (var item in dictInsure)
                    {
                        accountAibnormal = Common.Utils.Converter.Convert<string>(dictInsure["PAY_ACCOUNT"]);
                    }
                    //获取INSURE余额
                    InsuereBalance = QueryBalance(ClientId, accountAibnormal);
                }
                #endregion

                #region ="查询各账户剩余支出金额"=
                //根据订单编号查询当前账户下可用金额
                var t = new
                {
                    id = this.WaybillNum
                };

                // An empty WaybillNum stops here, after the balance fields above are already
                // filled. Only the remaining-funds section is skipped.
                if (t.id == null || t.id == "")
                {
                    MessageBox.Show(Language.Get("Lang.NumIsNull"));
                    return;
                }
            
                string parmm = JsonConvert.SerializeObject(t);
                var ordersss = DataRequest.Post<object>("/fm/orderFee/getFunds", parmm, 300000);
                if (ordersss.Status == "success")
                {
                    // The reply data is parsed as a JSON array of objects with TYPE and AMOUNT. An
                    // entry missing TYPE makes the indexer return null and throw, which the outer
                    // catch shows.
                    JArray arr = JArray.Parse(ordersss.Data.ToString());
                    foreach (JToken c in arr)
                    {
                        if (c["TYPE"].ToString() == "INSURE")
                        {
                            this.Insure = c["AMOUNT"].ToString();
                        }
                        else if (c["TYPE"].ToString() == "1103")
                        {
                            // Overwrites the value set from the fee rows earlier. For example, fee
                            // row AMOUNT 20 followed by a 1103 entry of 5 leaves Damages at "5".
                            this.Damages = c["AMOUNT"].ToString();
                        }
                        else if (c["TYPE"].ToString() == "WLMS-SEND")
                        {
                            this.WlmsSend = c["AMOUNT"].ToString();
                        }
                        else
                        {
                            this.MainWallet = c["AMOUNT"].ToString();
                        }
                    }

                }
                #endregion
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 查询账户余额
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="payaccount">支出账户</param>
        /// <returns></returns>
        private string QueryBalance(int? clientId, string payaccount)
        {
            // Returns an error string rather than throwing, so the caller still has something to
            // display.
            if(clientId == null)
            {
                return "error，ClientId is null";
            }
            try
            {
                // The payload takes clientId from this.ClientId, not from the parameter. Every
                // caller here passes ClientId, so the two agree.
                var parm = JsonConvert.SerializeObject(new { clientId= this.ClientId , payAccount=payaccount });
                var result = DataRequest.Post<string>("/fm/findPayAccount", parm, 300000);
                if (result.Status == "success")
                {
                    return result.Data;
                }
                else
                {
                    return result.Message;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                return "error，exception:" + e.Message;
            }
        }
        /// <summary>
        /// Builds the t_client_payment lookup for one bill type. For example, ClientId 42 and type
        /// "1103" give where p.client_id = 42 and bill_type='1103'. QueryPayAccount returns early
        /// on a null ClientId, so {0} is filled when it runs.
        /// </summary>
        private string sql( string type)
        {
            return string.Format(@"SELECT p.PAY_ACCOUNT FROM t_client_payment p
                                               where p.client_id = {0} and bill_type='{1}'", this.ClientId, type);
        }
        /// <summary>
        /// Posts the withholding. Only PayAccount is checked before sending; the other fields go as
        /// entered, passed through Converter.
        /// </summary>
        public void Save(Window win)
        {
            try
            {
                if(string.IsNullOrEmpty(PayAccount))
                {
                    MessageBox.Show(Language.Get("Lang.Msg.ReceiptPage2"));
                    return;
                }
                // Nothing is sent unless the user picks OK in the confirmation box.
                if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure","Lang.Chargeback"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    #region  ="请求接口"=

                    string parm = JsonConvert.SerializeObject(new
                    {
                        waybillNum = Converter.Convert<string>(this.WaybillNum),
                        clientId = Converter.Convert<int?>(this.ClientId),
                        payAccount = Converter.Convert<string>(this.PayAccount),
                        amount = Converter.Convert<decimal?>(this.Amount),
                        memo = Converter.Convert<string>(this.Memo)
                    });
                    var result = DataRequest.Post<int?>("/fm/withhold", parm, 300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.SaveSuccess"));
                        // Closes the dialog and reports true to the caller that opened it with
                        // ShowDialog.
                        win.DialogResult = true;
                    }
                    else
                    {
                        string err = result.Message;
                        // The window stays open on failure so the user can correct the input and
                        // retry.
                        MessageBox.Show(Language.Get("Lang.SaveFailed")+":" + err);
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
