/*
 * Builds the page from its XAML, then sets a new ProductChannelManagementPageViewModel as
 * DataContext; the code-behind adds no other logic.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class ProductChannelManagementPage : Page
    {
        public ProductChannelManagementPage()
        {
            InitializeComponent();
            DataContext = new ProductChannelManagementPageViewModel();
        }
    }
}
