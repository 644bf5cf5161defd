/*
 * Backs a dialog that changes the receivable date of orders and records the change. Save follows
 * one of two paths chosen by Isbool. One path derives a date from BillDate and PayDays and posts
 * it with Memo to updateOrderBillDate; the other posts BillDate unchanged to updateFeeDate. Both
 * then post an addFeeProcessing entry of type 1 whose operateTime is the new date, and the dialog
 * closes as accepted only when both requests report "success". Num flips NumberType between two
 * localized labels and swaps IsVisible1 and IsVisible2, while the Isbool setter drives VisilP, so
 * the view can show the inputs for the chosen mode.
 */
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Include;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Text;
using System.Windows;
using Common;
using Common.Model;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// 账期change
    /// </summary>
    class ChangePeriodWindowViewModel : NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CancelCommand { get; private set; }

        public DelegateCommand NumCommand { get; private set; }

        /// <summary>
        /// When true (several orders) the dialog sets the due date of the orders in OrderId to
        /// BillDate; when false it recomputes an order's due date from BillDate plus PayDays.
        /// </summary>
        private bool _isbool;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Isbool
        {
            get { return _isbool; }
            set
            {
                _isbool = value;
                // Setting the flag also sets VisilP as text: "Collapsed" in the several-orders
                // mode and "Visible" otherwise. VisilP stays null until Isbool is first assigned.
                if (_isbool)
                {
                    VisilP = "Collapsed";
                }
                else
                {
                    VisilP = "Visible";

                }
                this.RaisePropertyChanged("Isbool");
            }
        }

        /// <summary>
        /// Both IsVisible fields start at the default enum value, Visibility.Visible, so both
        /// panels show until Num is first called.
        /// </summary>
        private Visibility _isVisible2;
        /// <summary>
        /// 是否显示
        /// </summary>
        public Visibility IsVisible2
        {
            get { return _isVisible2; }
            set
            {
                _isVisible2 = value;
                this.RaisePropertyChanged("IsVisible2");
            }
        }

        private Visibility _isVisible1;
        public Visibility IsVisible1
        {
            get { return _isVisible1; }
            set
            {
                _isVisible1 = value;
                this.RaisePropertyChanged("IsVisible1");
            }
        }
        /// <summary>
        /// Holds a visibility as a string rather than a Visibility value; in this class only the
        /// Isbool setter assigns it.
        /// </summary>
        private string _visilP;
        /// <summary>
        /// 是否选择变更日期1
        /// </summary>
        public string VisilP
        {
            get { return _visilP; }
            set
            {
                _visilP = value;
                this.RaisePropertyChanged("VisilP");
            }
        }

        private string _orderId;
        /// <summary>
        /// OrderID
        /// </summary>
        public string OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                _orderId = value;
                this.RaisePropertyChanged("OrderId");
            }
        }

        private string _billId;
        public string BillId
        {
            get
            {
                return _billId;
            }
            set
            {
                _billId = value;
                this.RaisePropertyChanged("BillId");
            }
        }

        private DataTable _dataLog;
        /// <summary>
        /// 操作日志
        /// </summary>
        public DataTable DataLog
        {
            get
            {
                return _dataLog;
            }
            set
            {
                _dataLog = value;
                this.RaisePropertyChanged("DataLog");
            }
        }

        public string NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                RaisePropertyChanged("NumberType");
            }
        }

        private Visibility _visilLog;

        public Visibility VisilLog
        {
            get
            {
                return _visilLog;
            }
            set
            {
                _visilLog = value;
                RaisePropertyChanged("VisilLog");
            }
        }
        private string _billNum;
        /// <summary>
        /// 账单号
        /// </summary>
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                RaisePropertyChanged("BillNum");
            }
        }

        private DateTime? _billDate;
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? BillDate
        {
            get { return _billDate; }
            set
            {
                _billDate = value;
                RaisePropertyChanged("BillDate");
            }
        }

        /// <summary>
        /// Starts at the receipt-date label, so the first Num call switches to the account-period
        /// mode. Num compares against a freshly fetched label, so this text must equal what
        /// Language.Get returns for the same key.
        /// </summary>
        private string _numberType = Language.Get("Lang.ReceiptDate");

        /// <summary>
        /// Number of days passed with BillDate to DateUtils.AddWeekdays in the single-order save
        /// path; the several-orders path ignores it.
        /// </summary>
        private int _payDays;
        /// <summary>
        /// 账期
        /// </summary>
        public int PayDays
        {
            get { return _payDays; }
            set
            {
                _payDays = value;
                RaisePropertyChanged("PayDays");
            }
        }

        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        public ChangePeriodWindowViewModel()
        {
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CancelCommand = new DelegateCommand<Window>(this.Cancel);
            this.NumCommand = new DelegateCommand(this.Num);
        }

        /// <summary>
        /// 选择账期
        /// </summary>
        public void Num()
        {
            // Toggles the mode by comparing the label text. For example, from the receipt-date
            // label one call collapses IsVisible1, shows IsVisible2 and sets the account-period
            // label, and the next call restores the first state. Any label other than the
            // receipt-date one falls into the else branch and resets to receipt-date mode.
            if (NumberType == Language.Get("Lang.ReceiptDate"))
            {
                IsVisible1 = Visibility.Collapsed;
                IsVisible2 = Visibility.Visible;
                NumberType = Language.Get("Lang.AccountPeriod");
            }
            else
            {
                IsVisible1 = Visibility.Visible;
                IsVisible2 = Visibility.Collapsed;
                NumberType = Language.Get("Lang.ReceiptDate");
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        public void Save(Window win)
        {
            try
            {
                // Isbool false is the single-order mode, where the stored date is computed rather
                // than taken as entered.
                if (!Isbool)
                {
                    // BillDate is converted to a non-nullable DateTime and handed with PayDays to
                    // DateUtils.AddWeekdays. The result feeds both request objects below, so the
                    // date update and the processing record carry the same date.
                    DateTime ShouldReceiptDate = DateUtils.AddWeekdays(Converter.Convert<DateTime>(BillDate), PayDays);
                    var updateReceiptDate = new { orderId = OrderId, billDate = ShouldReceiptDate, memo = Memo };
                    var addFee = new { orderId = OrderId, type = 1, operateTime = ShouldReceiptDate, memo = Memo };
                    string JsonData1 = JsonConvert.SerializeObject(updateReceiptDate);
                    // The two posts run one after the other on the calling thread. The second is
                    // sent whatever the first returned, and neither is undone when the other
                    // reports failure.
                    Result<object> result1 = DataRequest.Post<object>("/fm/orderFee/updateOrderBillDate", JsonData1, 300000);
                    string JsonData2 = JsonConvert.SerializeObject(addFee);
                    Result<object> result2 = DataRequest.Post<object>("/fm/orderFee/addFeeProcessing", JsonData2, 300000);
                    if (result1.Status == "success" && result2.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        // Both Message values are appended as they are, with no separator between
                        // them.
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result1.Message + result2.Message);
                    }
                }
                else
                {
                    // In the several-orders mode OrderId is sent as is, and Memo is included in
                    // neither request.
                    var updateBillDate = new { orderId = OrderId, billDate = BillDate };
                    var addFee = new { orderId = OrderId, type = 1, operateTime = BillDate };
                    // Only the several-orders branch rejects an empty date before posting anything.
                    if (updateBillDate.billDate == null)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Status.PaymentMethod.2"));
                        return;
                    }
                    string JsonData1 = JsonConvert.SerializeObject(updateBillDate);
                    // Posts to updateFeeDate rather than updateOrderBillDate, with the date
                    // exactly as selected and no PayDays added.
                    Result<object> result1 = DataRequest.Post<object>("/fm/orderFee/updateFeeDate", JsonData1, 300000);
                    string JsonData2 = JsonConvert.SerializeObject(addFee);
                    Result<object> result2 = DataRequest.Post<object>("/fm/orderFee/addFeeProcessing", JsonData2, 300000);
                    if (result1.Status == "success" && result2.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result1.Message + result2.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from either branch ends here with the failure text, including one
                // thrown by DataRequest.Post or by a null win when DialogResult is set.
                // DialogResult then stays unset and the dialog stays open.
                MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + ex.Message);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel(Window win)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return false.
            win.DialogResult = false;
        }

    }
}
