/*
 * Collects the fields of one service-provider transaction through the dialog's bindings and, on
 * save, posts them as JSON to the server. The dialog closes with true only when the server answers
 * success; any other outcome keeps it open with a message.
 */
using System;
using System.Windows;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace TELREBEX.Base.ViewModels.FC
{
    /// <summary>
    /// Adds one transaction (a payment to the service provider) to T_SERVICE_PROVIDER_TRANSACTION;
    /// the caller sets ServiceProviderId and BeforeAmount (the balance before it) and reloads when
    /// the dialog returns true.
    /// </summary>
    internal class ServiceAddWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Both commands take the Window from the view, so the view model can set its DialogResult
        /// or close it without holding a reference to it.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); }
        }

        private double? _beforeAmount;
        public double? BeforeAmount
        {
            get { return _beforeAmount; }
            set { _beforeAmount = value; RaisePropertyChanged("BeforeAmount"); }
        }

        private double? _amount;
        public double? Amount
        {
            get { return _amount; }
            set { _amount = value; RaisePropertyChanged("Amount"); }
        }

        /// <summary>
        /// Starts at today's date with no time part; Save sends only the date as yyyy-MM-dd, so any
        /// time part is dropped.
        /// </summary>
        private DateTime? _transferDate = DateTime.Today;
        public DateTime? TransferDate
        {
            get { return _transferDate; }
            set { _transferDate = value; RaisePropertyChanged("TransferDate"); }
        }

        private string _referenceNo;
        public string ReferenceNo
        {
            get { return _referenceNo; }
            set { _referenceNo = value; RaisePropertyChanged("ReferenceNo"); }
        }

        private string _systemAccount;
        public string SystemAccount
        {
            get { return _systemAccount; }
            set { _systemAccount = value; RaisePropertyChanged("SystemAccount"); }
        }

        private string _otherAccount;
        public string OtherAccount
        {
            get { return _otherAccount; }
            set { _otherAccount = value; RaisePropertyChanged("OtherAccount"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }

        public ServiceAddWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(CloseWindow);
        }

        private void Save(Window win)
        {
            try
            {
                // Amount is the only field checked here; a null ServiceProviderId, BeforeAmount or
                // TransferDate is posted as null.
                if (Amount == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Amount"));
                    return;
                }
                // Named as the columns of T_SERVICE_PROVIDER_TRANSACTION that the detail list reads.
                var data = new
                {
                    serviceProviderId = ServiceProviderId,
                    beforeAmount = BeforeAmount,
                    amount = Amount,
                    transferDate = TransferDate?.ToString("yyyy-MM-dd"),
                    referenceNo = ReferenceNo,
                    systemAccount = SystemAccount,
                    otherAccount = OtherAccount,
                    memo = Memo
                };
                // The int? value of the result is not read; only Status and Message decide what
                // happens next.
                var result = DataRequest.Post<int?>("/serviceProvider/transaction/add", JsonConvert.SerializeObject(data), 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window shown with ShowDialog closes it and makes
                    // ShowDialog return true, which tells the caller to reload.
                    win.DialogResult = true;
                }
                else
                {
                    // The server's message is appended directly after the localized text, with no
                    // separator.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception ex)
            {
                // Errors from serializing or posting are shown, and the dialog stays open so the
                // user can try again.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so the caller does
        /// not reload.
        /// </summary>
        private void CloseWindow(Window win)
        {
            win.Close();
        }
    }
}
