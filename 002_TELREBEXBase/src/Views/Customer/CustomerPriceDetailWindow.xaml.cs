/*
 * InitializeComponent loads the window's XAML, then a new CustomerPriceDetailWindowViewModel
 * becomes the DataContext for the window's bindings.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModel.Customer;

namespace TELREBEX.Base.Views.Customer
{
    public partial class CustomerPriceDetailWindow : Window
    {
        public CustomerPriceDetailWindow()
        {
            InitializeComponent();
            DataContext = new CustomerPriceDetailWindowViewModel();
        }
    }
}
