/*
 * Builds the page from XAML and sets a new CustomerBalanceInquiryViewModel as DataContext, so each
 * page instance has its own view model.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views.Customer
{
    public partial class CustomerBalanceInquiryPage : Page
    {
        public CustomerBalanceInquiryPage()
        {
            InitializeComponent();
            DataContext = new CustomerBalanceInquiryViewModel();
        }
    }
}
