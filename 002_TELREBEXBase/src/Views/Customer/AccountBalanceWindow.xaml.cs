/*
 * Builds the window from its XAML, then sets a fresh AccountBalanceViewModel as the DataContext
 * that its bindings resolve against.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModel.Customer;

namespace TELREBEX.Base.Views.Customer
{
    public partial class AccountBalanceWindow : Window
    {
        public AccountBalanceWindow()
        {
            InitializeComponent();
            DataContext = new AccountBalanceViewModel();
        }
    }
}
