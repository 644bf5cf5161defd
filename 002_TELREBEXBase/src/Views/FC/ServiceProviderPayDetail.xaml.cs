/*
 * Loads the window's XAML, then sets a new ServiceProviderPayDetailViewModel as its DataContext.
 */
using System.Windows;

namespace TELREBEX.Base.Views.FC
{
    public partial class ServiceProviderPayDetail : Window
    {
        public ServiceProviderPayDetail()
        {
            InitializeComponent();
            DataContext = new ServiceProviderPayDetailViewModel();
        }
    }
}
