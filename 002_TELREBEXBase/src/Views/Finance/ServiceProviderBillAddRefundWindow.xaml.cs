using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Adds or (caller sets RefundRow) edits a refund; true makes the caller re-query.
    /// </summary>
    public partial class ServiceProviderBillAddRefundWindow : Window
    {
        public ServiceProviderBillAddRefundWindow()
        {
            InitializeComponent();
            DataContext = new ServiceProviderBillAddRefundWindowViewModel();
        }
    }
}
