using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// The imported bill sheet; the caller reads the DataContext after true.
    /// </summary>
    public partial class ServiceProviderBillingDetailsWindow : Window
    {
        public ServiceProviderBillingDetailsWindow()
        {
            InitializeComponent();
            DataContext = new ServiceProviderBillingDetailsViewModel();
        }
    }
}
