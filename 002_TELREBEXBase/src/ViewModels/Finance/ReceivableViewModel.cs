/*
 * Manages the receivable entries of one order, shown in Data with a pay type, amount, description
 * and account balance per row. Query reads the order's rows from t_order_fee_receivable and looks
 * up a balance for pay types 0 and 1. It then appends a PAY_TYPE 0 summary row holding
 * AmountReceivable minus the listed amounts, plus the client's balance. Meun dispatches Save,
 * Modify, Delete and Clear to server endpoints. Every successful change, like AutomaticGeneration,
 * clears Data and calls Query again, because Query only appends. OrderId, ClientId,
 * AmountReceivable and BillStatus feed the queries and checks, so they need values before Query
 * runs.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using TELREBEX.Base.Data;
using Common;

#endregion
namespace TELREBEX.Base.ViewModels.Finance
{
    class ReceivableViewModel : NotificationObject
    {
        public DelegateCommand AutomaticGenerationCommand { get; private set; }
        public DelegateCommand PayMethodChangeCommand { get; private set; }
        public DelegateCommand SelectionChangeCommand { get; private set; }

        public DelegateCommand FindRemainAmountCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// Meun compares the parameter with "Save", "Modify", "Delete" and "Clear"; any other
        /// string does nothing.
        /// </summary>
        public DelegateCommand<string> MeunCommand { get; private set; }

        private int? _payMethod;

        public int? PayMethod
        {
            get { return _payMethod; }
            set { _payMethod = value; RaisePropertyChanged("PayMethod"); }
        }
        private string _money;

        public string Money
        {
            get { return _money; }
            set { _money = value; RaisePropertyChanged("Money"); }
        }
        private string _instructions;

        public string Instructions
        {
            get { return _instructions; }
            set { _instructions = value; RaisePropertyChanged("Instructions"); }
        }
        private string _remainAmountText;

        public string RemainAmountText
        {
            get { return _remainAmountText; }
            set { _remainAmountText = value; RaisePropertyChanged("RemainAmountText"); }
        }
        /// <summary>
        /// Query first assigns AmountReceivable minus the listed amounts here, then overwrites it
        /// with the main-wallet balance. Save, Modify, Delete and Clear copy it into
        /// RemainAmountText.
        /// </summary>
        private decimal? _mainWallet;

        public decimal? MainWallet
        {
            get { return _mainWallet; }
            set { _mainWallet = value; RaisePropertyChanged("MainWallet"); }
        }

        /// <summary>
        /// 记录应收合计
        /// </summary>
        private decimal? _amountReceivable;

        public decimal? AmountReceivable
        {
            get { return _amountReceivable; }
            set { _amountReceivable = value; RaisePropertyChanged("AmountReceivable"); }
        }

        /// <summary>
        /// The grid's selected row. SelectionChanged copies its cells into the editor fields, and
        /// Modify takes the entry ID from it.
        /// </summary>
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        /// <summary>
        /// When this equals "1", generation, save, modify and delete of selected rows show
        /// Lang.BillPaid and stop.
        /// </summary>
        private string _billStatus;

        public string BillStatus
        {
            get { return _billStatus; }
            set { _billStatus = value; RaisePropertyChanged("BillStatus"); }
        }
        DataTable _data;

        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        int _orderId;
        public int OrderId
        {
            get { return _orderId; }
            set { _orderId = value; RaisePropertyChanged("OrderId"); }
        }

        string _billType;
        public string BillType
        {
            get { return _billType; }
            set { _billType = value; RaisePropertyChanged("BillType"); }
        }

        /// <summary>
        /// 客户Id
        /// </summary>
        int _clientId;
        public int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }

        public ReceivableViewModel()
        {  
            MeunCommand = new DelegateCommand<string>(Meun);
            // Query writes, and SelectionChanged and Meun read, exactly these column names.
            // IsSelected holds the per-row tick that Delete collects.
            Data = new DataTable();
            Data.Columns.Add("ID", typeof(int));
            Data.Columns.Add("PAY_TYPE", typeof(int));
            Data.Columns.Add("AMOUNT", typeof(string));
            Data.Columns.Add("DESCRIPTION", typeof(string));
            Data.Columns.Add("REMAINAMOUNT",typeof(decimal));
            Data.Columns.Add("IsSelected", typeof(bool));
            QueryCommand = new DelegateCommand(Query);
            FindRemainAmountCommand = new DelegateCommand(FindRemainAmount);
            SelectionChangeCommand = new DelegateCommand(SelectionChanged);
            PayMethodChangeCommand = new DelegateCommand(PayMethodChange);
            AutomaticGenerationCommand = new DelegateCommand(AutomaticGeneration);
            
        }

        /// <summary>
        /// 自动生成应收账单
        /// </summary>
        public void AutomaticGeneration()
        {
            try
            {
                if (BillStatus == "1")
                {
                    MessageBox.Show(Language.Get("Lang.BillPaid"));
                    return;
                }
                List<object> items = new List<object>();
                // The endpoint takes a JSON array of objects with an id; here it holds one
                // element, for example [{"id":42}].
                var item = new { id = OrderId };
                items.Add(item);
                var postData = JsonConvert.SerializeObject(items);
                var AutomaticGeneration = DataRequest.Post<int?>("/fm/orderFee/generateReceivable", postData, 300000);
                if (AutomaticGeneration.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.Speech.CheckIn.SaveSuccess"));
                    // Data is cleared first because Query appends rows rather than replacing them.
                    Data.Clear();
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.Speech.CheckIn.SaveFail") + " " + AutomaticGeneration.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.Get("Lang.GenerationFailure") + ex.ToString());
            }
        }

        /// <summary>
        /// 付款方式改变时
        /// </summary>
        public void PayMethodChange()
        {
            // Re-reads the balance for the pay method just chosen.
            FindRemainAmount();
        }

        /// <summary>
        /// 选择行改变时
        /// </summary>
        public void SelectionChanged()
        {
            if (Row != null)
            {
                // Cell values go through ToString, so an empty DBNull cell becomes an empty
                // string. The summary row therefore gives an empty Instructions.
                PayMethod = Converter.Convert<int?>(Row["PAY_TYPE"]);
                Money = Row["AMOUNT"].ToString();
                Instructions = Row["DESCRIPTION"].ToString();
                RemainAmountText = Row["REMAINAMOUNT"].ToString();
            }
        }
        /// <summary>
        /// 获取剩余款
        /// </summary>
        /// <returns></returns>
        public void FindRemainAmount()
        {
            // Three separate checks: 0 uses the account with no bill type, 1 uses bill type
            // "1103", and 2 shows zero. Any other value leaves RemainAmountText unchanged.
            if (Converter.Convert<int>(PayMethod) == 0)
            {
                RemainAmount(null);
            }
            if (Converter.Convert<int>(PayMethod) == 1)
            {
                RemainAmount("1103");
            }
            if (Converter.Convert<int>(PayMethod) == 2) {
                RemainAmountText = Converter.Convert<decimal>(0).ToString();
            }
        }

        /// <summary>
        /// 得到客户支付账户的余额
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public decimal GetRemainAmount(string type)
        {
            // Finds the client's pay account in t_client_payment, matching bill_type IS NULL for a
            // null type or equality otherwise. It then asks /fm/findPayAccount for the balance and
            // returns 0 unless the call reports "success".
            string dataSource = null;
            if (type == null)
            {
                dataSource = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null", ClientId);
            }
            else
            {
                dataSource = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type ='{1}'", ClientId, type);
            }
            DataTable dt = DataRequest.Query(dataSource, true);
            string account = null;
            if (dt != null)
            {
                // If several rows match, the last PAY_ACCOUNT wins. With no rows, account stays
                // null and the request is still posted with a null payAccount.
                foreach (DataRow row in dt.Rows)
                {
                    account = row["PAY_ACCOUNT"].ToString();
                }
                var postData = JsonConvert.SerializeObject(new Dictionary<string, string> {
                                                                    {"clientId", ClientId.ToString() },
                                                                    {"payAccount", account }
                                                                });

                var originResult = DataRequest.Post<string>("/fm/findPayAccount", postData, 300000);
                var result = originResult as Result<string>;
                if (result.Status == "success")
                {
                    return Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            return 0;
        }
        /// <summary>
        /// 剩余额
        /// </summary>
        /// <returns></returns>
        public void RemainAmount(string type)
        {
            string dataSource = null;
            decimal balance = 0;
            if (type == null)
            {
                dataSource = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null", ClientId);
            }
            else
            {
                dataSource = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type ='{1}'", ClientId, type);
            }
            DataTable dt = DataRequest.Query(dataSource, true);
            string account = null;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    account = row["PAY_ACCOUNT"].ToString();
                }
                var postData = JsonConvert.SerializeObject(new Dictionary<string, string> {
                                                                    {"clientId", ClientId.ToString() },
                                                                    {"payAccount", account }
                                                                });

                var originResult = DataRequest.Post<string>("/fm/findPayAccount", postData, 300000);
                var result = originResult as Result<string>;
                if (result.Status == "success")
                {
                    balance = Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            RemainAmountText = balance.ToString();
        }
        /// <summary>
        /// 查询账单
        /// </summary>
        public void Query()
        {
            // The sum starts at 0. Because decimal? addition is lifted, one null amount makes
            // totalAmount null for the rest of the loop.
            decimal? totalAmount = 0;
            string queryString = string.Format(@"SELECT t.id, t.pay_type, t.amount, t.description
                                         FROM t_order_fee_receivable t
                                         where t.order_id = '{0}'
                                         ", OrderId);

            // For each row with pay type 0 or 1, this issues one extra database query and one POST
            // through GetRemainAmount.
            DataTable dt = DataRequest.Query(queryString, DataColumnUtils.IsSelectedDefaultFalse, true);
            foreach (DataRow row in dt.Rows)
            {
                DataRow dr = Data.NewRow();
                dr["ID"] = Converter.Convert<int>(row["ID"]);
                totalAmount += Converter.Convert<decimal?>(row["AMOUNT"]);
                var payType = row["PAY_TYPE"].ToString();
                dr["PAY_TYPE"] = Converter.Convert<int?>(row["PAY_TYPE"]);
                dr["AMOUNT"] = Converter.Convert<string>(row["AMOUNT"]);
                dr["DESCRIPTION"] = Converter.Convert<string>(row["DESCRIPTION"]);

                // Pay type 2 shows a balance of 0; any other value leaves REMAINAMOUNT empty.
                if (Converter.Convert<int>(dr["PAY_TYPE"]) == 0)
                {
                    dr["REMAINAMOUNT"] = GetRemainAmount(null);
                }
                if (Converter.Convert<int>(dr["PAY_TYPE"]) == 1)
                {
                    dr["REMAINAMOUNT"] = GetRemainAmount(Converter.Convert<string>("1103"));
                }
                if (Converter.Convert<int>(dr["PAY_TYPE"]) == 2)
                {
                    dr["REMAINAMOUNT"] = 0;
                }
                Data.Rows.Add(dr);
            }

            // The summary row has PAY_TYPE 0 but no ID or description. For example,
            // AmountReceivable 500 with entries of 120 and 80 gives AMOUNT 300. A null
            // AmountReceivable gives null.
            DataRow mainWallet = Data.NewRow();
            mainWallet["PAY_TYPE"] = 0;
            mainWallet["AMOUNT"] = MainWallet = AmountReceivable - totalAmount;

            // Repeats the main-wallet lookup of GetRemainAmount(null) inline, so the result can be
            // stored on the summary row.
            string getRemainMoney = string.Format(@"select cp.pay_account
                                             from t_client_payment cp
                                             where cp.client_id = {0}
                                             and cp.bill_type is null", ClientId);
            DataTable dtRemain = DataRequest.Query(getRemainMoney, true);
            string account = null;//记录余额Code
            if (dtRemain != null)
            {
                foreach (DataRow row in dtRemain.Rows)
                {
                    account = row["PAY_ACCOUNT"].ToString();
                }
                var postData = JsonConvert.SerializeObject(new Dictionary<string, string> {
                                                                    {"clientId", ClientId.ToString() },
                                                                    {"payAccount", account }
                                                                });

                var originResult = DataRequest.Post<string>("/fm/findPayAccount", postData, 300000);
                var result = originResult as Result<string>;
                if (result.Status == "success")
                {
                    mainWallet["REMAINAMOUNT"] = Converter.Convert<decimal>(result.Data.ToString());
                }
            }
            //为主钱包计算
            MainWallet = Converter.Convert<decimal?>(mainWallet["REMAINAMOUNT"]);
            RemainAmountText = MainWallet.ToString();
            Data.Rows.Add(mainWallet);
            // ToTable copies the rows into a new DataTable, and the setter raises PropertyChanged
            // so the grid binds to the copy. Later Clear calls act on this new table.
            Data = Data.DefaultView.ToTable();
            if (Data != null)
            {
                // Money and Instructions take the values of the last PAY_TYPE 0 row. This is the
                // summary row appended last, since no sort is set in this class, so the editor
                // shows the remaining amount.
                foreach (DataRow row in Data.Rows)
                {
                    if (Converter.Convert<int>(row["PAY_TYPE"]) == 0)
                    {
                        Money = (Converter.Convert<decimal?>(row["AMOUNT"])).ToString();
                        Instructions = row["DESCRIPTION"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the order already has a receivable of the given pay type, using IS
        /// NULL for null. Save relies on it to refuse duplicates.
        /// </summary>
        public bool IsExist(int? pay_type)
        {
            string querySqlString = "";
            if (pay_type == null)
            {
                querySqlString = string.Format(@" SELECT *
                           FROM t_order_fee_receivable t
                          where t.order_id = {0}
                            and t.pay_type is null
                                    ", OrderId);
            }
            else
            {
                querySqlString = string.Format(@" SELECT *
                           FROM t_order_fee_receivable t
                          where t.order_id = {0}
                            and t.pay_type = {1}", OrderId, pay_type);
            }
            DataTable dt = DataRequest.Query(querySqlString, true);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public void Meun(string type)
        {
            if (type == "Save")
            {
                if (BillStatus == "1")
                {
                    MessageBox.Show(Language.Get("Lang.BillPaid"));
                    return;
                }

                // The amount is parsed from the Money text now but is only checked after the
                // pay-type and duplicate checks.
                var item = new
                {
                    orderId = OrderId,
                    payType = PayMethod,
                    amount = Converter.Convert<decimal?>(Money),
                    description = Instructions
                };

                // Pay type 0 belongs to the summary row and cannot be added by hand.
                if (PayMethod == 0)
                {
                    MessageBox.Show(Language.Get("Lang.DefaultPaymentMainWallet"));
                    return;
                }
                if (IsExist(PayMethod))
                {
                    MessageBox.Show(Language.Get("Lang.PayMentExists"));
                    return;
                }

                if (!item.amount.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.TheAmountCannotNull"));
                    return;
                }

                var postData = JsonConvert.SerializeObject(item);
                var saveResult = DataRequest.Post<int?>("/fm/orderFee/addReceivable", postData, 300000);
                if (saveResult.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    Data.Clear();
                    // The editor is reset, but Query then overwrites Money, Instructions and
                    // RemainAmountText with values from the new summary row.
                    PayMethod = 0;
                    Instructions = null;
                    Money = null;
                    RemainAmountText = MainWallet.ToString();
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + saveResult.Message);
                }
            }
            if (type == "Modify")
            {
                if (BillStatus == "1")
                {
                    MessageBox.Show(Language.Get("Lang.BillPaid"));
                    return;
                }
                if (Row == null)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                    return;
                }
                try
                {
                    // The ID comes from the selected Row, while pay type, amount and description
                    // come from the editor fields.
                    var item = new
                    {
                        id = Converter.Convert<int?>(Row["ID"]),
                        orderId = OrderId,
                        payType = PayMethod,
                        amount = Converter.Convert<decimal?>(Money),
                        description = Instructions
                    };
                    if (PayMethod == 0)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.CannotUpdate", "Lang.Enum.PaymentMethod.0"));
                        return;
                    }
                    if (!item.amount.HasValue)
                    {
                        MessageBox.Show(Language.Get("Lang.TheAmountCannotNull"));
                        return;
                    }
                    // Only the summary row built in Query lacks an ID, so this blocks modifying
                    // it.
                    if (!item.id.HasValue)
                    {
                        MessageBox.Show(Language.Get("DefaultPaymentMainWallet"));
                        return;
                    }

                    var postData = JsonConvert.SerializeObject(item);
                    var updateResult = DataRequest.Post<int?>("/fm/orderFee/updateReceivable", postData, 300000);
                    if (updateResult.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        Data.Clear();
                        Instructions = "";
                        Money = null;
                        RemainAmountText = MainWallet.ToString();
                        Query();
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + updateResult.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    return;
                }
            }
            if (type == "Delete")
            {
                // The LINQ query is deferred, so Count() and the later foreach each evaluate it
                // again over Data.
                var selectedRows = from p in this.Data.AsEnumerable() where Converter.Convert<bool>(p["IsSelected"]) == true select p;
                if (selectedRows != null && selectedRows.Count() > 0)
                {
                    if (BillStatus == "1")
                    {
                        MessageBox.Show(Language.Get("Lang.BillPaid"));
                        return;
                    }
                    try
                    {
                        List<object> items = new List<object>();
                        foreach (var row in selectedRows)
                        {
                            var item = new
                            {
                                id = Converter.Convert<int?>(row["ID"])
                            };
                            // A row without an ID triggers the message but does not stop the rest.
                            // For example, selecting the summary row and two entries shows one
                            // message and posts two ids.
                            if (!item.id.HasValue)
                            {
                                MessageBox.Show(Language.Get("Lang.DefaultPaymentMainWallet"));
                            }
                            else
                            {
                                items.Add(item);
                            }
                        }
                        // When every selected row lacked an ID, nothing is posted.
                        if (items.Count == 0)
                        {
                            return;
                        }
                        var postData = JsonConvert.SerializeObject(items);
                        var result = DataRequest.Post<int?>("/fm/orderFee/deleteReceivable", postData, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            PayMethod = 0;
                            Money = null;
                            Instructions = null;
                            RemainAmountText = MainWallet.ToString();
                            Data.Clear();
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
                        return;
                    }
                }
                else
                {
                    // With no row selected, this scans Data for rows whose IsSelected text is
                    // "True" and removes them locally, without any server call.
                    List<DataRow> toBeDeleted = new List<DataRow>();
                    foreach (DataRow row in Data.Rows)
                    {
                        if (row["IsSelected"].ToString().Equals("True"))
                        {
                            toBeDeleted.Add(row);
                        }
                    }

                    foreach (DataRow row in toBeDeleted)
                    {
                        Data.Rows.Remove(row);
                    }
                }
            }
            if (type == "Clear")
            {
                // Clear resets only the editor fields and leaves Data untouched.
                PayMethod = 0;
                Money = null;
                Instructions = null;
                RemainAmountText = MainWallet.ToString();
            }
        }
    }
}
