/*
 * Lists the balance change records of one payment account in a grid. Query first rebuilds an empty
 * Data table, then, when PayAccount is set, posts it to the server and copies each returned record
 * into a new row through List2DataTable. The table is rebuilt at the start, so an empty
 * PayAccount, a failed status or an error all leave an empty grid rather than earlier results. The
 * caller is expected to set ClientName, because every row takes its client name from the view
 * model and not from the record.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Windows;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class CustomerBalanceChangeRecordViewModel : NotificationObject
    {
        private int? _id;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }
        private string _clientName;
        public string ClientName { get { return _clientName; } set { _clientName = value; RaisePropertyChanged("ClientName"); } }
        private string _payAccount;
        public string PayAccount { get { return _payAccount; } set { _payAccount = value; RaisePropertyChanged("PayAccount"); } }
        private DataTable _data;
        public DataTable Data { get { return _data; } set { _data = value; RaisePropertyChanged("Data"); } }
        public DelegateCommand QueryCommand { get; set; }
        public CustomerBalanceChangeRecordViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }

        public void Query()
        {
            try
            {
                // This runs before the PayAccount check so that a blank account still clears rows
                // left from an earlier query.
                InitData();
                if (string.IsNullOrEmpty(PayAccount))
                {
                    return;
                }

                var param = new { payAccount = PayAccount };
                string json = JsonConvert.SerializeObject(param);
                Result<TELREBEX.Base.Models.Page<System.Collections.Generic.Dictionary<string, dynamic>>> result = DataRequest.Post<TELREBEX.Base.Models.Page<System.Collections.Generic.Dictionary<string, dynamic>>>("/order/chargeback/query", json, 300000);
                if (result.Status == "success")
                {
                    // Only a success status fills rows; any other status leaves the fresh, empty
                    // table and shows no message.
                    List2DataTable(result.Data);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void InitData()
        {
            // Assigning a new DataTable instance makes the setter raise a change notification, so
            // the bound grid picks up the new column set.
            Data = new DataTable();
            Data.Columns.AddRange(new DataColumn[] {
                 DataColumnUtils.IsSelectedDefaultFalse,
                 DataColumnUtils.Create("ID", null),
                 DataColumnUtils.Create("AMOUNT",null),
                 DataColumnUtils.Create("CREATE_DATE",null),
                 DataColumnUtils.Create("CLIENT_NAME",""),
                 DataColumnUtils.Create("TYPE",""),
                 DataColumnUtils.Create("CREATE_USER",""),
                 DataColumnUtils.Create("NUM",""),
                 DataColumnUtils.Create("MEMO","")
            });
        }

        private void List2DataTable(TELREBEX.Base.Models.Page<System.Collections.Generic.Dictionary<string, dynamic>> page)
        {
            // A missing page or an empty list leaves the table with its columns and no rows.
            if (page == null || page.List == null || page.List.Count == 0)
            {
                return;
            }
            foreach (var row in page.List)
            {
                DataRow dataRow = Data.NewRow();
                string createDate = "";
                // An absent date becomes an empty string; otherwise the value is formatted as
                // year-month-day hour:minute, and the seconds are dropped.
                if (row["createDate"] != null)
                {
                    createDate = Converter.Convert<DateTime?>(row["createDate"]).Value.ToString("yyyy-MM-dd HH:mm");
                }
                dataRow["CREATE_DATE"] = createDate;

                // Record keys are camel-case as the server sends them, while table columns are
                // upper-case.
                dataRow["AMOUNT"] = Converter.Convert<decimal?>(row["amount"]);
                string num = Converter.Convert<string>(row["referenceNo"]);//参考文本,其中包含交易的出处，例如退款要参考充值单号
                dataRow["NUM"] = num;
                dataRow["CREATE_USER"] = Converter.Convert<string>(row["createUser"]);
                dataRow["MEMO"] = Converter.Convert<string>(row["memo"]);
                // The record carries no client name, so every row repeats the name held on the
                // view model.
                dataRow["CLIENT_NAME"] = this.ClientName;
                //交易类型, 10充值给客户, 20退款给客户
                Int32? type = Converter.Convert<Int32?>(row["transactionType"]);
                // A missing code, or any code other than 10 and 20, leaves TYPE null.
                if (type.HasValue)
                {
                    switch (type.Value)
                    {
                        case 10:
                            dataRow["TYPE"] = Language.Get("Lang.Enum.TransactionHistory.10");//充值给客户
                            break;
                        case 20:
                            dataRow["TYPE"] = Language.Get("Lang.Enum.TransactionHistory.20");//退款给客户
                            break;
                        default:
                            dataRow["TYPE"] = null;
                            break;
                    }
                }
                else
                {
                    dataRow["TYPE"] = null;
                }
                Data.Rows.Add(dataRow);
            }
        }

    }
}
