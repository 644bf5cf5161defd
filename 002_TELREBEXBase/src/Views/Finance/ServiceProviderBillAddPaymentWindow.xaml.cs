using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Adds or (caller sets PaymentRow) edits a payment; true makes the caller re-query.
    /// </summary>
    public partial class ServiceProviderBillAddPaymentWindow : Window
    {
        public ServiceProviderBillAddPaymentWindow()
        {
            InitializeComponent();
            DataContext = new ServiceProviderBillAddPaymentWindowViewModel();
        }
    }
}
