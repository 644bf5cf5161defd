/*
 * Edits the discount lines of one client. The user picks a client through ClientSelectWindow,
 * Query loads that client's lines into DataTable with discounts scaled to percentages, and the
 * user adds, checks and removes rows in the grid. Save checks every row, turns the percentages
 * back into fractions and posts the whole list for the client in one request, then closes the
 * dialog with a true result when it succeeds. ClientId must be set before Query or Save, because
 * both depend on it. The IsSelected column added by Query is what DeleteLine reads.
 */
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Common;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class CustomerDiscountDetailViewModel : NotificationObject
    {
        public CustomerDiscountDetailViewModel()
        {
            ClientDiscountAuth = "Visible";
            this.QueryCommand = new DelegateCommand(Query);
            this.DetailCommand = new DelegateCommand(Detail);
            this.SaveCommand = new DelegateCommand<Window>(Save);
            this.CloseCommand = new DelegateCommand<Window>(Close);
            this.AddLineCommand = new DelegateCommand(AddLine);
            this.DeleteLineCommand = new DelegateCommand(DeleteLine);
            this.ClientCommand = new DelegateCommand(Client);
        }
        #region field

        private bool _isDisplayM;
        private string _clientDiscountAuth;
        private DataRowView _row;
        private DataTable _dataTable;
        /// <summary>
        /// These are the backing fields of ClientName and ClientId. Writing to them directly skips
        /// the change notification that the properties raise.
        /// </summary>
        public string _clientName;
        public int? _clientId;

        #endregion

        #region property
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DetailCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }

        public bool IsDisplayM
        {
            get { return this._isDisplayM; }
            set { this._isDisplayM = value; RaisePropertyChanged("IsDisplayM"); }
        }
        public string ClientDiscountAuth
        {
            get { return this._clientDiscountAuth; }
            set { this._clientDiscountAuth = value; RaisePropertyChanged("ClientDiscountAuth"); }
        }
        public DataRowView Row
        {
            get { return this._row; }
            set { this._row = value; RaisePropertyChanged("Row"); }
        }
        public DataTable DataTable
        {
            get { return this._dataTable; }
            set { this._dataTable = value; RaisePropertyChanged("DataTable"); }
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
        public int? ClientId
        {
            get { return this._clientId; }
            set
            {
                this._clientId = value; RaisePropertyChanged("ClientId");
            }
        }
        #endregion

        /// <summary>
        /// Opens the client picker as a dialog. Only an OK result copies the chosen id and name and
        /// reloads the lines, so cancelling keeps the current client and its rows.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow clientWin = new ClientSelectWindow();
            if (clientWin.ShowDialog() == true)
            {
                this.ClientId = clientWin.ClientId;
                this.ClientName = clientWin.ClientName;
                Query();
            }
        }

        #region command event
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Discount columns are multiplied by 100 so the grid shows percentages; for example, a
            // stored 0.85 shows as 85, and Save divides by 100 again. The special column shows one
            // mark when special_discount is null or empty and the other when it holds text.
            string sql = @"
                select t.id,
                       t.client_id,
                       t.discount0 * 100 as discount0,
                       t.discount1 * 100 as discount1,
                       t.discount2 * 100 as discount2,
                       t.create_user,
                       t.create_date,
                       t.modify_user,
                       t.modify_date,
                       t.status,
                       t.memo,
                       m.id                 express_model_id,
                       m.name               express_model_name,
                       c.name               client_name,
                       c.manager_name,
                       t.special_discount,
                       decode(nvl(length(to_char(t.special_discount)),0),0,'✘','✔') special 
                  from t_client_discount t
                  left join T_PRODUCT_CHANNEL m
                    on t.express_model_id = m.id
                  left join t_client c
                    on t.client_id = c.id
                 where t.client_id = ?
                ";
            try
            {
                // The old table is cleared before it is replaced; if the query throws, the cleared
                // table stays bound and the grid shows no rows.
                this.DataTable?.Clear();
                // An IsSelected column is added to the result so that DeleteLine can read each
                // row's check mark.
                this.DataTable = DataRequest.Query(sql, new object[] { this.ClientId }, DataColumnUtils.IsSelectedDefaultFalse, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Detail()
        {

        }
        public void Close(Window win)
        {
            win.Close();
        }
        public void AddLine()
        {
            // This needs a table already loaded by Query, and the new row starts with its data
            // columns empty.
            DataRow newRow = this.DataTable.NewRow();
            this.DataTable.Rows.Add(newRow);
            // Copying the table through its default view gives a new instance. Assigning that
            // instance raises the change notification, so the grid rebinds and shows the added
            // row.
            this.DataTable = this.DataTable.DefaultView.ToTable();
        }
        public void DeleteLine()
        {
            // Checked rows are collected first and removed afterwards, because removing from Rows
            // while looping over it would change the collection under the loop.
            List<DataRow> delList = new List<DataRow>();
            foreach (DataRow dr in this.DataTable.Rows)
            {
                // The test compares the text form of IsSelected, so only a true boolean counts as
                // checked.
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    delList.Add(dr);
                }
            }
            foreach (var item in delList)
            {
                this.DataTable.Rows.Remove(item);
            }
        }
        public void Save(Window win)
        {
            // Discounts are entered as percentages from 0 to 100 inclusive and are sent to the
            // server as fractions.
            int percent = 100;
            // The empty-table check comes before the client check, so when both are missing the
            // user sees the no-data message.
            if (this.DataTable == null || this.DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
            var discounts = new List<dynamic>();
            DataRowCollection rows = this.DataTable.Rows;
            if (!this.ClientId.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Client"));
                return;
            }
            // Remembers each express model already accepted during this save, so a second line for
            // the same model is refused.
            Dictionary<int?, bool> dic = new Dictionary<int?, bool>();
            // Rows are checked in grid order, and the first failing row stops the save with one
            // message. Nothing is posted unless every row passes.
            foreach (DataRow row in rows)
            {
                var expressModelId = Converter.Convert<int?>(row["EXPRESS_MODEL_ID"]);
                var discount0 = Converter.Convert<decimal?>(row["DISCOUNT0"]);
                var discount1 = Converter.Convert<decimal?>(row["DISCOUNT1"]);
                var discount2 = Converter.Convert<decimal?>(row["DISCOUNT2"]);
                String specialDiscount = Converter.Convert<String>(row["SPECIAL_DISCOUNT"]);
                //当前这一行出货物流为空，提示必填
                if (!expressModelId.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ExpressModel"));
                    return;
                }
                // A row needs at least one of the three discounts; any left empty are sent as
                // null.
                if (!discount0.HasValue && !discount1.HasValue && !discount2.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Discount"));
                    return;
                }
                //校验折扣格式（百分比）
                if (discount0.HasValue)
                {
                    // The bounds are inclusive: 0 and 100 pass, while -1 or 100.5 fail.
                    if (discount0 < 0 || discount0 > percent)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Discount"));
                        return;
                    }
                }
                if (discount1.HasValue)
                {
                    if (discount1 < 0 || discount1 > percent)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Discount"));
                        return;
                    }
                }
                if (discount2.HasValue)
                {
                    if (discount2 < 0 || discount2 > percent)
                    {
                        MessageBox.Show(Language.Get("Lang.Validate.InvalidFormat", "Lang.Discount"));
                        return;
                    }
                }

                // The duplicate check runs after the range checks, so a repeated model that also
                // has an out-of-range discount reports the range error first.
                if (dic.ContainsKey(expressModelId))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Repeat", "Lang.ExpressModel"));
                    return;
                }

                //将折扣从百分比转变为小数
                if (discount0.HasValue)
                {
                    // For example, 85 becomes 0.85 and 12.5 becomes 0.125, which undoes the
                    // multiply-by-100 in Query's select.
                    discount0 = discount0 / percent;
                }
                if (discount1.HasValue)
                {
                    discount1 = discount1 / percent;
                }
                if (discount2.HasValue)
                {
                    discount2 = discount2 / percent;
                }
                var data = new
                {
                    expressModelId = Converter.Convert<int?>(row["EXPRESS_MODEL_ID"]),
                    discount0 = discount0,
                    discount1 = discount1,
                    discount2 = discount2,
                    specialDiscount = specialDiscount
                };
                dic[data.expressModelId] = true;

                discounts.Add(data);
            }

            // The request carries the client id and every line now in the grid, not only the lines
            // that changed.
            var param = new
            {
                clientId = this.ClientId,
                discounts = discounts
            };
            string json = JsonConvert.SerializeObject(param);
            Result<int?> result = DataRequest.Post<int?>("/client/discount", json, 300000);

            if (result.Status == "success")
            {
                Toast.Show(Language.Get("Lang.SaveSuccess"));
                // A true DialogResult closes the dialog and tells the opener the save succeeded. A
                // failure keeps the dialog open and appends the server's message.
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
            }
        }

        #endregion
    }
}
