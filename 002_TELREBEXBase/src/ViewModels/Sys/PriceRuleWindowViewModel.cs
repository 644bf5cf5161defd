/*
 * Backs a window showing three AvalonEdit text documents for order price, tariff fee and tax
 * refund fee rules, each starting empty. The view model itself never reads or writes their text.
 * Save and Cancel only end the dialog: Save sets DialogResult to true, while Cancel closes without
 * it.
 */
using Common;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using System.Windows.Interactivity;

namespace TELREBEX.Base.ViewModels.Sys
{
    class PriceRuleWindowViewModel : NotificationObject
    {
        #region  Commmand
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        #endregion

        public PriceRuleWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// Each document is created along with the view model, so an editor bound to it has a
        /// document from the start; replacing one through the setter raises PropertyChanged so the
        /// binding picks up the new instance.
        /// </summary>
        private ICSharpCode.AvalonEdit.Document.TextDocument _orderPirceRuleDocument = new ICSharpCode.AvalonEdit.Document.TextDocument();
        /// <summary>获取或设置OrderPirceRuleDocument</summary>
        public ICSharpCode.AvalonEdit.Document.TextDocument OrderPirceRuleDocument
        {
            get { return _orderPirceRuleDocument; }
            set
            {
                _orderPirceRuleDocument = value;
                RaisePropertyChanged("OrderPirceRuleDocument");
            }
        }

        private ICSharpCode.AvalonEdit.Document.TextDocument _tariffFeeRuleDocument = new ICSharpCode.AvalonEdit.Document.TextDocument();
        /// <summary>获取或设置TariffFeeRuleDocument</summary>
        public ICSharpCode.AvalonEdit.Document.TextDocument TariffFeeRuleDocument
        {
            get { return _tariffFeeRuleDocument; }
            set
            {
                _tariffFeeRuleDocument = value;
                RaisePropertyChanged("TariffFeeRuleDocument");
            }
        }

        private ICSharpCode.AvalonEdit.Document.TextDocument _taxRefundFeeRuleDocument = new ICSharpCode.AvalonEdit.Document.TextDocument();
        /// <summary>获取或设置TaxRefundFeeRuleDocument</summary>
        public ICSharpCode.AvalonEdit.Document.TextDocument TaxRefundFeeRuleDocument
        {
            get { return _taxRefundFeeRuleDocument; }
            set
            {
                _taxRefundFeeRuleDocument = value;
                RaisePropertyChanged("TaxRefundFeeRuleDocument");
            }
        }

        public void Cancel(Window win)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            win.Close();
        }

        public void Save(Window win)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and makes that
            // call return true; the three documents stay on this view model as edited.
            win.DialogResult = true;
        }
    }
}
