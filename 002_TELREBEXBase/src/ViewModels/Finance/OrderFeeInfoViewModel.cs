/*
 * Backs a dialog that shows one order's header details and its fee lines, and posts those lines
 * back to a remote service. The user can add, remove and edit fee lines that are not yet paid.
 * Query loads the order header into Dic and the scalar properties, sets button visibility from the
 * user's permissions, and loads the fee rows into Data. Save reads the order id from Dic, so Query
 * must have run first. AddLine and DeleteLine keep Amount in step with the rows through
 * ComputingCosts, while repricing and write-off post to the server and then call Query again to
 * reload. Rows whose IS_PAYMENT is 1 are kept out of both deletion and saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using Newtonsoft.Json;
using TELREBEX.Base.Data;
using Common;
using System.Windows;
using Common.Utils;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.ViewModels.Finance
{
    class OrderFeeInfoViewModel : NotificationObject
    {
        #region 命令
        public DelegateCommand CalculatedBillingFeeCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// Save and Close take the hosting Window as their parameter, so the view model can set its
        /// DialogResult or close it directly.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        #endregion
        #region 公开属性

        /// <summary>
        /// Holds a VisibilityModel value (COLLAPSED or VISIBLE), not a bool; Query sets it from the
        /// ResetFee permission each time it runs.
        /// </summary>
        private string _isHiddenResetChargedCommand;
        /// <summary>
        /// 隐藏是否重新计费按钮
        /// </summary>
        public string IsHiddenResetChargedCommand
        {
            get { return _isHiddenResetChargedCommand; }
            set
            {
                _isHiddenResetChargedCommand = value;
                this.RaisePropertyChanged("IsHiddenResetChargedCommand");
            }
        }
        /// <summary>
        /// Fee rows of the order plus the IsSelected and IS_UPDATE_PUBLISHED_FEE columns added in
        /// Query; stays null until Query has loaded it.
        /// </summary>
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
        /// <summary>
        /// Header row of the order from the first query in Query, keyed by upper-case column name;
        /// Save takes the order id from its ID entry.
        /// </summary>
        private Dictionary<string, object> _dic;
        public Dictionary<string, object> Dic
        {
            get { return _dic; }
            set
            {
                _dic = value;
                this.RaisePropertyChanged("Dic");
            }
        }
        private string _wayBillNumber;
        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillNumber
        {
            get { return _wayBillNumber; }
            set
            {
                _wayBillNumber = value;
                this.RaisePropertyChanged("WayBillNumber");
            }
        }
        /// <summary>
        /// Starts as the order's stored TOTAL_AMOUNT after Query, then is replaced by the sum of
        /// the row amounts whenever a line is added or deleted.
        /// </summary>
        private decimal? _amount;
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                this.RaisePropertyChanged("Amount");
            }
        }
        private string _waybillNum;
        /// <summary>
        /// 运单号码
        /// </summary>
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        private string _transportNumber;
        /// <summary>
        /// 运输单号
        /// </summary>
        public string TransportNumber
        {
            get { return _transportNumber; }
            set
            {
                _transportNumber = value;
                this.RaisePropertyChanged("TransportNumber");
            }
        }


        /// <summary>
        /// Key used in every query and post; when it converts to an empty string, Query returns
        /// without loading anything.
        /// </summary>
        private int? _orderId;
        /// <summary>
        /// 订单Id
        /// </summary>
        public int? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                this.RaisePropertyChanged("OrderId");
            }
        }

        /// <summary>
        /// Taken from the order's IS_PUBLISH column with null read as 0; the value 1 changes how
        /// Query sets the update button and the IS_UPDATE_PUBLISHED_FEE column.
        /// </summary>
        private int? _isPayMent;
        /// <summary>
        /// 是否出账
        /// </summary>
        public int? IsPayMent
        {
            get { return _isPayMent; }
            set
            {
                _isPayMent = value;
                this.RaisePropertyChanged("IsPayMent");
            }
        }

        private string _isHiddenUpdateCommand;
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                this._isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        private string _isHiddenWriteOffCommand;
        public string IsHiddenWriteOffCommand
        {
            get { return _isHiddenWriteOffCommand; }
            set
            {
                this._isHiddenWriteOffCommand = value;
                RaisePropertyChanged("IsHiddenWriteOffCommand");
            }
        }
      
        private string _telrebexNum;
        /// <summary>
        /// FBA号
        /// </summary>
        public string TelrebexNum
        {
            get { return _telrebexNum; }
            set
            {
                _telrebexNum = value;
                RaisePropertyChanged("TelrebexNum");
            }
        }
        private string _desCoutry;
        /// <summary>
        /// 目的国
        /// </summary>
        public string DesCoutry
        {
            get { return _desCoutry; }
            set
            {
                _desCoutry = value;
                RaisePropertyChanged("DesCoutry");
            }
        }
        private string _telrebexDepot;
        /// <summary>
        /// FBA仓
        /// </summary>
        public string TelrebexDepot
        {
            get { return _telrebexDepot; }
            set
            {
                _telrebexDepot = value;
                RaisePropertyChanged("TelrebexDepot");
            }
        }
        private string  _itemDescription;
        /// <summary>
        /// 货物描述
        /// </summary>
        public string ItemDescription
        {
            get { return _itemDescription; }
            set
            {
                _itemDescription = value;
                RaisePropertyChanged("ItemDescription");
            }
        }
        #endregion
        /// <summary>
        /// Only wires commands to methods; no data is loaded here, so OrderId has to be set and
        /// Query called before the dialog shows anything.
        /// </summary>
        public OrderFeeInfoViewModel()
        {
            this.CalculatedBillingFeeCommand = new DelegateCommand(this.CalculatedBillingFee);
            this.AddLineCommand = new DelegateCommand(this.AddLine);
            this.DeleteLineCommand = new DelegateCommand(this.DeleteLine);
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }
        /// <summary>
        /// Asks the server to reprice the order's fees, passing 300000 as the last Post argument.
        /// On success it reloads through Query, so Data and Amount reflect the new prices. A failed
        /// status or an exception is shown in a message box.
        /// </summary>
        public void CalculatedBillingFee()
        {
            try
            {
                var result = Include.DataAccess.DataRequest.Post<int?>("/fm/orderFee/UpdatePrice/" + this.OrderId.ToString(), "", 300000);
                if (result.Status == "success")
                {
                    Query();
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        public void AddLine()
        {
            // Appends an empty row, then replaces Data with a copy of its default view so that the
            // Data setter raises a change notification.
            DataRow row = this.Data.NewRow();
            this.Data.Rows.Add(row);
            this.Data = this.Data.DefaultView.ToTable();

            // The new row has no AMOUNT yet, so the total only changes when an amount is typed
            // into it.
            this.ComputingCosts();
        }
        public void DeleteLine()
        {
            // Selected rows are gathered into a list first, so the table is not changed while it
            // is being enumerated. bool.Parse needs IsSelected to read True or False, and any
            // other text throws.
            var list = this.Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            foreach (DataRow row in list)
            {

                // Only rows whose converted IS_PAYMENT equals 1 are kept. Any other value, null
                // included, lets the row be removed, so selected paid rows stay without any
                // message.
                int? isPayment = Converter.Convert<int?>(row["IS_PAYMENT"]);
                if (isPayment != 1)
                {
                    this.Data.Rows.Remove(row);
                }

            }
            this.ComputingCosts();
        }
        public void ComputingCosts()
        {
            // Sums AMOUNT over rows whose value converts to a decimal and skips blank ones. For
            // example, rows of 10.5, blank and 4 give 14.5, and with no such rows the sum is 0.
            this.Amount = this.Data.AsEnumerable().Where(i => Converter.Convert<decimal?>(i["AMOUNT"]) != null).Select(i => Converter.Convert<decimal?>(i["AMOUNT"])).Sum();
        }
        public void Query()
        {
            // An id that converts to an empty string stops the method before any permission check
            // or query.
            if (string.IsNullOrEmpty(Converter.Convert<string>(this.OrderId)))
            { return; }
            // Both buttons are reset to collapsed and shown only if the matching permission is
            // held, so a repeated Query never keeps visibility from an earlier call.
            IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
            IsHiddenResetChargedCommand = VisibilityModel.COLLAPSED;
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdateFee")))
            {
                IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
            }
            if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.ResetFee")))
            {
                IsHiddenResetChargedCommand = VisibilityModel.VISIBLE;
            }
            // Reads one order row joined to its destination country name. NVL turns a missing
            // TOTAL_AMOUNT into 0, and the distinct cargo names across all the order's packing
            // lists are joined into one comma-separated, name-ordered string.
            string sql1 = string.Format(
                  @"
                    SELECT      O.ID,
                        O.IS_PUBLISH,
                        O.WAYBILL_NUM,
                        O.TRACKING_NUM,
                        O.TELREBEX_NUM,
                           o.actual_Weight,
                         cc.cname as DES,
                        O.TELREBEX_WAREHOUSING_CODE,
                        NVL(O.TOTAL_AMOUNT, 0) AS TOTAL_AMOUNT,
                        (select listagg(cc.name, ',') within group(order by cc.name) as name from (
                        select  distinct c.name  from T_CARGO c left join T_PACKING_LIST p on p.id = c.PACKING_LIST_ID where p.ORDER_ID ={0}
                                    ) cc) as goods_names
                        FROM T_ORDER O  left join T_COUNTRY cc on cc.CODE = o.des
                           where o.id='{0}'", this.OrderId);
            // The keys are read below in upper case, for example GOODS_NAMES for the goods_names
            // alias.
            this.Dic = DataRequest.QueryDictionary(sql1, null, true);
            // A null total becomes "0" before conversion, so an order with no stored total shows
            // an Amount of 0 rather than empty.
            this.Amount = Converter.Convert<decimal?>(this.Dic["TOTAL_AMOUNT"]==null? "0" : this.Dic["TOTAL_AMOUNT"]);
            this.WaybillNum = Converter.Convert<string>(this.Dic["WAYBILL_NUM"]);
            this.TelrebexNum = Converter.Convert<string>(this.Dic["TELREBEX_NUM"]);
            this.DesCoutry = Converter.Convert<string>(this.Dic["DES"]);
            this.TelrebexDepot = Converter.Convert<string>(this.Dic["TELREBEX_WAREHOUSING_CODE"]);
            this.ItemDescription = Converter.Convert<string>(this.Dic["GOODS_NAMES"]);
            this.IsPayMent = Converter.Convert<int?>(this.Dic["IS_PUBLISH"] == null? 0: this.Dic["IS_PUBLISH"]);
            this.TransportNumber = Converter.Convert<string>(this.Dic["TRACKING_NUM"]);
                
            // Fee lines of the order in ascending id. TYPE is aliased to ORDER_FEE_TYPE, which
            // Save uses to decide which rows to send.
            string sql = string.Format(@"SELECT T.ID,T.ORDER_ID,T.UNIT_PRICE,T.TYPE AS ORDER_FEE_TYPE,T.MEMO,T.AMOUNT,T.IS_PAYMENT,T.MODIFY_DATE FROM T_ORDER_FEE T WHERE T.ORDER_ID={0}  ORDER BY T.ID ASC,T.IS_PAYMENT DESC", this.OrderId ?? 0);
            // Set to 1 only for a published order and a user holding UpdatePublishedFee; it is
            // written into every row as IS_UPDATE_PUBLISHED_FEE.
            int readOnly = 0;
            if (IsPayMent == 1)
            {
                if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdatePublishedFee")))
                {
                    readOnly = 1;
                }
                // For a published order the update button is decided again. If it was hidden,
                // AddReplenishment or UpdatePublishedFee shows it; if UpdateFee had shown it, it
                // is hidden unless AddReplenishment is held. A user with only UpdateFee therefore
                // sees the button on an unpublished order but not on a published one.
                if (IsHiddenUpdateCommand.Equals(VisibilityModel.COLLAPSED))
                {
                    if (UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddReplenishment"))
                        || UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.UpdatePublishedFee")))
                    {
                        IsHiddenUpdateCommand = VisibilityModel.VISIBLE;
                    }
                }
                else
                {
                    if (!UserPermition.HasPermition(Language.Get("Lang.RolePermissionsSetting.AddReplenishment")))
                    {
                        IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
                    }
                }
            }
            // Appends two columns to the result: the IsSelected flag read by DeleteLine and
            // WriteOff, and IS_UPDATE_PUBLISHED_FEE filled with readOnly.
            this.Data = DataRequest.Query(sql, new DataColumn[] { DataColumnUtils.IsSelectedDefaultFalse, DataColumnUtils.Create("IS_UPDATE_PUBLISHED_FEE", readOnly) }, true);
        }
        public void Save(Window win)
        {
            // Builds a JSON object with orderId and, when Data exists, a data list, then posts it.
            // Success closes the dialog by setting DialogResult to true. Failure keeps the dialog
            // open and shows the server's message.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Reads the id from Dic rather than OrderId, so a Save before any Query finds no
            // header to read.
            int? orderId = Converter.Convert<int?>(this.Dic["ID"]);
            dic.Add("orderId", orderId);
            if (this.Data != null)
            {

                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
                foreach (DataRow row in this.Data.Rows)
                {
                    // Rows with no fee type, such as blank lines left by AddLine, are not sent.
                    if (!string.IsNullOrWhiteSpace(Converter.Convert<string>(row["ORDER_FEE_TYPE"])))
                    {
                        // Paid rows are left out of the payload, so they are sent as neither new
                        // nor changed lines.
                        if (row["IS_PAYMENT"] != null && Converter.Convert<int?>(row["IS_PAYMENT"]) == 1)
                        { continue; }
                        Dictionary<string, object> d = new Dictionary<string, object>();
                        d.Add("orderFeeType", row["ORDER_FEE_TYPE"]);
                        d.Add("amount", row["AMOUNT"]);
                        d.Add("memo", row["MEMO"]);
                        // Each entry carries only these four fields; the row ID and modify date
                        // are not included.
                        d.Add("unitPrice", row["UNIT_PRICE"]);
                        dicList.Add(d);
                    }
                }
                dic.Add("data", dicList);
            }
            try
            {
                string JsonStr = JsonConvert.SerializeObject(dic);
                var result = Include.DataAccess.DataRequest.Post<int?>("/fm/orderFee/update", JsonStr, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        public void CloseWindown(Window win)
        {
            // Closes without setting DialogResult, so the caller sees the dialog as cancelled.
            win.Close();
        }
        /// <summary>
        /// 出账
        /// </summary>
        private void WriteOff()
        {
            // Collects the ID text of every selected row and asks for confirmation before posting
            // them to the write-off endpoint. On success it reloads through Query. Any exception
            // is rethrown to the caller.
            try
            {
                List<string> idList = this.Data.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList(); 

                if (idList.Count > 0)
                {
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.ConfirmIsPayMentSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<long> jobIdList = new List<long>();
                        foreach(var obj in idList)
                        {
                            // Rows with an empty ID have not been saved yet and are dropped. If
                            // none remain, the user is asked to save first and nothing is posted.
                            if(!string.IsNullOrWhiteSpace(obj))
                                jobIdList.Add(long.Parse(obj.ToString()));
                        }
                        if(jobIdList.Count == 0)
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.PleaseSave"));
                            return;
                        }
                        // The ids are sent as a bare JSON array of numbers, for example [12,15].
                        string JsonStr = JsonConvert.SerializeObject(jobIdList);
                        var result = Include.DataAccess.DataRequest.Post<int?>("/fm/orderFee/writeOff", JsonStr, 300000);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DoSuccess"));
                            Query();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(Language.Get("Lang.DoFailed") + " " + result.Message);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
