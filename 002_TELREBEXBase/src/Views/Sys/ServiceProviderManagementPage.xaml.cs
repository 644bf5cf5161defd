using System.Windows.Controls;
using System.Windows.Input;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views.Sys
{
    public partial class ServiceProviderManagementPage : Page
    {
        public ServiceProviderManagementPage()
        {
            InitializeComponent();
            DataContext = new ServiceProviderManagementViewModel();
        }

        /// <summary>
        /// Enter in the search box lists the service providers whose name holds its text.
        /// </summary>
        private void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ((ServiceProviderManagementViewModel)DataContext).SearchAction(SearchBox.Text);
            }
        }
    }
}
