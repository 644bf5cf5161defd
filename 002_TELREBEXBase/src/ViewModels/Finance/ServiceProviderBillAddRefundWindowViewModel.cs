/*
 * Edits one service provider refund and its waybill list, then saves both in one request. In edit
 * mode, Loaded copies the header fields from RefundRow and replaces Items with the stored
 * waybills; in add mode, the empty Items table built in the constructor stays. AddLine and
 * DeleteLine change Items in place, and Save reads every property and every Items row into one
 * JSON body. A successful post sets the window's DialogResult to true, which closes a window
 * opened with ShowDialog and tells the caller that the save succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// One refund batch of a service provider (T_SERVICE_PROVIDER_REFUND) and its waybills
    /// (t_service_provider_refund_item). Unset RefundRow adds, set RefundRow edits; both post to
    /// /serviceProviderBill/refund/add with the id, as the bill window does for bills.
    /// </summary>
    class ServiceProviderBillAddRefundWindowViewModel : NotificationObject
    {
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private DataRowView _refundRow;
        /// <summary>
        /// The refund list's row to edit; null adds a new refund.
        /// </summary>
        public DataRowView RefundRow
        {
            get { return _refundRow; }
            set { _refundRow = value; RaisePropertyChanged("RefundRow"); }
        }

        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); }
        }

        private string _batchNum;
        public string BatchNum
        {
            get { return _batchNum; }
            set { _batchNum = value; RaisePropertyChanged("BatchNum"); }
        }

        /// <summary>
        /// Starts at the moment of construction, so a new refund is dated now; Loaded overwrites it
        /// from RefundRow in edit mode.
        /// </summary>
        private DateTime? _refundDate = DateTime.Now;
        public DateTime? RefundDate
        {
            get { return _refundDate; }
            set { _refundDate = value; RaisePropertyChanged("RefundDate"); }
        }

        private decimal? _amount;
        public decimal? Amount
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged("Amount"); }
        }

        private decimal? _refundAmount;
        public decimal? RefundAmount
        {
            get { return _refundAmount; }
            set { _refundAmount = value; RaisePropertyChanged("RefundAmount"); }
        }

        private int? _status;
        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        private DataTable _items;
        /// <summary>
        /// The refunded waybills: WAYBILL_NUM, TRACKING_NUM
        /// </summary>
        public DataTable Items
        {
            get { return _items; }
            set { _items = value; RaisePropertyChanged("Items"); }
        }

        public ServiceProviderBillAddRefundWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            // Add mode keeps this empty table; its IsSelected column is what DeleteLine reads, and
            // the two waybill column names match the ones Save reads.
            Items = new DataTable();
            Items.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            Items.Columns.Add("WAYBILL_NUM", typeof(string));
            Items.Columns.Add("TRACKING_NUM", typeof(string));
        }

        /// <summary>
        /// In edit mode takes the header from RefundRow and reads its waybills.
        /// </summary>
        public void Loaded()
        {
            // Without a row nothing is loaded, so a new refund keeps the constructor's defaults
            // and empty table.
            if (RefundRow == null)
            {
                return;
            }
            ServiceProviderId = Converter.Convert<int?>(RefundRow["SERVICE_PROVIDER_ID"]);
            BatchNum = Converter.Convert<string>(RefundRow["BATCH_NUM"]);
            RefundDate = Converter.Convert<DateTime?>(RefundRow["REFUND_DATE"]);
            Amount = Converter.Convert<decimal?>(RefundRow["AMOUNT"]);
            RefundAmount = Converter.Convert<decimal?>(RefundRow["REFUND_AMOUNT"]);
            Status = Converter.Convert<int?>(RefundRow["STATUS"]);
            Memo = Converter.Convert<string>(RefundRow["MEMO"]);
            // Replaces the constructor's table with a new one holding this refund's waybills,
            // found by REFUND_ID equal to the row's ID, with the IsSelected column definition
            // passed along.
            Items = DataRequest.Query("SELECT I.WAYBILL_NUM, I.TRACKING_NUM FROM T_SERVICE_PROVIDER_REFUND_ITEM I WHERE I.REFUND_ID = ?", new object[] { RefundRow["ID"] }, DataColumnUtils.IsSelectedDefaultFalse, true);
        }

        public void AddLine()
        {
            // NewRow takes the table's current columns, so the added row goes at the end with
            // empty waybill and tracking numbers for the grid to fill.
            Items.Rows.Add(Items.NewRow());
        }

        public void DeleteLine()
        {
            // ToList collects the selected rows first, because removing rows while still
            // enumerating the table would break the enumeration. For example, three rows flagged
            // True, False, True lose the first and third. bool.Parse reads the cell's text, so
            // each IsSelected value must read as True or False.
            foreach (DataRow row in Items.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
            {
                Items.Rows.Remove(row);
            }
        }

        public void Save(Window win)
        {
            // Only the provider is required; the other fields are sent as they are, nulls
            // included.
            if (ServiceProviderId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ServiceProvider"));
                return;
            }
            var dic = new Dictionary<string, object>();
            // A null id makes the request an add; the edited row's ID makes it an update of that
            // refund.
            dic.Add("id", RefundRow == null ? null : Converter.Convert<int?>(RefundRow["ID"]));
            dic.Add("serviceProviderId", ServiceProviderId);
            dic.Add("batchNum", BatchNum);
            dic.Add("refundDate", RefundDate);
            dic.Add("amount", Amount);
            dic.Add("refundAmount", RefundAmount);
            dic.Add("status", Status);
            dic.Add("memo", Memo);
            // Every row is sent, including rows added but left blank; each becomes an object with
            // waybillNum and trackingNum keys.
            dic.Add("itemsList", Items.AsEnumerable().Select(i => new { waybillNum = i["WAYBILL_NUM"], trackingNum = i["TRACKING_NUM"] }).ToList());
            try
            {
                Result<int?> result = DataRequest.Post<int?>("/serviceProviderBill/refund/add", JsonConvert.SerializeObject(dic), 300000);
                // Any status other than success shows the server's message after the failure text
                // and keeps the window open for another try.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from serializing or posting are shown as they are, and the window
                // stays open.
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // sees no save.
            win.Close();
        }
    }
}
