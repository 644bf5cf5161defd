using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Adds, edits (caller sets Id) and imports a service provider bill; true makes the caller
    /// re-query.
    /// </summary>
    public partial class ServiceProviderBillImportWindow : Window
    {
        public ServiceProviderBillImportWindow()
        {
            InitializeComponent();
            DataContext = new ServiceProviderBillImportWindowViewModel();
        }
    }
}
