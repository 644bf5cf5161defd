/*
 * Edits a service-provider payment header and the list of bills it pays, filling both from the
 * payment list's row when PaymentRow is set. Loaded has to run after the caller sets PaymentRow,
 * because it copies the header fields and queries the item lines. SelectBill opens
 * BillSelectWindow for the current provider and adds the bills picked there, skipping bill numbers
 * already in the list. Save sends the header and every item line as one JSON object, with a null
 * id for a new payment, and closes the dialog with true on success.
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
using TELREBEX.Base.Views.Finance;

namespace TELREBEX.Base.ViewModels.Finance
{
    /// <summary>
    /// One payment to a service provider (T_SERVICE_PROVIDER_PAYMENT) and the bills it pays
    /// (T_SERVICE_PROVIDER_PAY_ITEM), picked with BillSelectWindow. Unset PaymentRow adds, set
    /// PaymentRow edits; both post to /serviceProviderBill/payment/add with the id, as the bill
    /// window does for bills.
    /// </summary>
    class ServiceProviderBillAddPaymentWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Loaded does nothing while PaymentRow is null, so in that case the view model keeps the
        /// blank payment set up in the constructor.
        /// </summary>
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand SelectBillCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private DataRowView _paymentRow;
        /// <summary>
        /// The payment list's row to edit; null adds a new payment.
        /// </summary>
        public DataRowView PaymentRow
        {
            get { return _paymentRow; }
            set { _paymentRow = value; RaisePropertyChanged("PaymentRow"); }
        }

        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); }
        }

        private string _paymentNum;
        public string PaymentNum
        {
            get { return _paymentNum; }
            set { _paymentNum = value; RaisePropertyChanged("PaymentNum"); }
        }

        /// <summary>
        /// Defaults to the current date and time, not midnight, and Save posts the full DateTime,
        /// so the time part reaches the server too.
        /// </summary>
        private DateTime? _paymentDate = DateTime.Now;
        public DateTime? PaymentDate
        {
            get { return _paymentDate; }
            set { _paymentDate = value; RaisePropertyChanged("PaymentDate"); }
        }

        private int? _paymentMethod;
        public int? PaymentMethod
        {
            get { return _paymentMethod; }
            set { _paymentMethod = value; RaisePropertyChanged("PaymentMethod"); }
        }

        private string _paymentAccount;
        public string PaymentAccount
        {
            get { return _paymentAccount; }
            set { _paymentAccount = value; RaisePropertyChanged("PaymentAccount"); }
        }

        private string _paymentUser;
        public string PaymentUser
        {
            get { return _paymentUser; }
            set { _paymentUser = value; RaisePropertyChanged("PaymentUser"); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; RaisePropertyChanged("Description"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        private DataTable _items;
        /// <summary>
        /// The paid bills: BILL_NUM, PAYMENT_AMOUNT
        /// </summary>
        public DataTable Items
        {
            get { return _items; }
            set { _items = value; RaisePropertyChanged("Items"); }
        }

        public ServiceProviderBillAddPaymentWindowViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            SelectBillCommand = new DelegateCommand(SelectBill);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            // A blank table with the same three columns that Loaded's query returns together with
            // the IsSelected column, so add mode and edit mode bind to the same shape.
            Items = new DataTable();
            Items.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            Items.Columns.Add("BILL_NUM", typeof(string));
            Items.Columns.Add("PAYMENT_AMOUNT", typeof(decimal));
        }

        /// <summary>
        /// In edit mode takes the header from PaymentRow and reads its bills.
        /// </summary>
        public void Loaded()
        {
            if (PaymentRow == null)
            {
                return;
            }
            // The header values come from the list row already loaded, not from the database, so
            // they are only as current as that list.
            ServiceProviderId = Converter.Convert<int?>(PaymentRow["SERVICE_PROVIDER_ID"]);
            PaymentNum = Converter.Convert<string>(PaymentRow["PAYMENT_NUM"]);
            PaymentDate = Converter.Convert<DateTime?>(PaymentRow["PAYMENT_DATE"]);
            PaymentMethod = Converter.Convert<int?>(PaymentRow["PAYMENT_METHOD"]);
            PaymentAccount = Converter.Convert<string>(PaymentRow["PAYMENT_ACCOUNT"]);
            PaymentUser = Converter.Convert<string>(PaymentRow["PAYMENT_USER"]);
            Description = Converter.Convert<string>(PaymentRow["DESCRIPTION"]);
            Memo = Converter.Convert<string>(PaymentRow["MEMO"]);
            // Replaces the constructor's empty table, so lines added before Loaded runs are
            // dropped. The row's ID finds the items through PAYMENT_ID.
            Items = DataRequest.Query("SELECT I.BILL_NUM, I.PAYMENT_AMOUNT FROM T_SERVICE_PROVIDER_PAY_ITEM I WHERE I.PAYMENT_ID = ?", new object[] { PaymentRow["ID"] }, DataColumnUtils.IsSelectedDefaultFalse, true);
        }

        /// <summary>
        /// Adds the provider's unpaid bills picked in BillSelectWindow, each with what is left to
        /// pay on it.
        /// </summary>
        public void SelectBill()
        {
            // A provider is needed because the select window is given this provider's id.
            if (ServiceProviderId == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ServiceProvider"));
                return;
            }
            BillSelectWindow window = new BillSelectWindow();
            // The select window's own DataContext is its view model, so the provider id is set on
            // it before ShowDialog opens the window.
            BillSelectWindowViewModel vm = window.DataContext as BillSelectWindowViewModel;
            vm.ServiceProviderId = ServiceProviderId;
            if (window.ShowDialog() == true)
            {
                foreach (DataRow bill in vm.DataRows)
                {
                    // Equals compares the boxed values by value, so a bill number already listed
                    // is skipped. This covers a bill picked in an earlier run of the dialog and a
                    // repeat within the same pick, since each row is added before the next check.
                    if (Items.AsEnumerable().Any(i => Equals(i["BILL_NUM"], bill["BILL_NUM"])))
                    {
                        continue;
                    }
                    DataRow row = Items.NewRow();
                    row["BILL_NUM"] = bill["BILL_NUM"];
                    // A new line's amount starts as the bill's TOPAY value.
                    row["PAYMENT_AMOUNT"] = bill["TOPAY"];
                    Items.Rows.Add(row);
                }
            }
        }

        public void DeleteLine()
        {
            // Unlike the cost window, this removes saved and new lines alike. ToList takes a
            // snapshot first so that removing rows does not break the loop, and bool.Parse needs
            // IsSelected to hold True or False.
            foreach (DataRow row in Items.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
            {
                Items.Rows.Remove(row);
            }
        }

        public void Save(Window win)
        {
            // Only the provider and at least one item line are checked; PaymentNum, PaymentDate
            // and the item amounts may be empty.
            if (ServiceProviderId == null || Items.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            var dic = new Dictionary<string, object>();
            // This key is the only difference between an add and an edit in the request: null for
            // a new payment, the list row's ID for an edited one.
            dic.Add("id", PaymentRow == null ? null : Converter.Convert<int?>(PaymentRow["ID"]));
            dic.Add("serviceProviderId", ServiceProviderId);
            dic.Add("paymentNum", PaymentNum);
            dic.Add("paymentDate", PaymentDate);
            dic.Add("paymentMethod", PaymentMethod);
            dic.Add("paymentAccount", PaymentAccount);
            dic.Add("paymentUser", PaymentUser);
            dic.Add("description", Description);
            dic.Add("memo", Memo);
            // Each line becomes an object with billNum and paymentAmount, and IsSelected is left
            // out. Lines removed with DeleteLine are simply missing, so the list sent always holds
            // exactly the lines now shown.
            dic.Add("itemsList", Items.AsEnumerable().Select(i => new { billNum = i["BILL_NUM"], paymentAmount = i["PAYMENT_AMOUNT"] }).ToList());
            try
            {
                // The header and all item lines go to the server in one request.
                Result<int?> result = DataRequest.Post<int?>("/serviceProviderBill/payment/add", JsonConvert.SerializeObject(dic), 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Closing with true tells the caller to reload the payment list.
                    win.DialogResult = true;
                }
                else
                {
                    // The server's message is appended directly after the localized text.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                // The window stays open after an error, so the user can correct the data and save
                // again.
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            // Closing without DialogResult makes ShowDialog return false, so nothing is reloaded.
            win.Close();
        }
    }
}
