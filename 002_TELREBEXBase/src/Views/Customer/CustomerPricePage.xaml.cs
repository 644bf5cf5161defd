using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Customer
{
    /// <summary>
    /// Customer prices: the only view model for them saves and closes a modal window, so the page
    /// opens the price window and the window does the job.
    /// </summary>
    public partial class CustomerPricePage : Page
    {
        public CustomerPricePage()
        {
            InitializeComponent();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            new CustomerPriceDetailWindow().ShowDialog();
        }
    }
}
