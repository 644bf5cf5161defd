/*
 * Builds the page from its XAML, then sets a new AmazonWarehouseManagementPageViewModel as
 * DataContext; the code-behind adds no other logic.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class AmazonWarehouseManagementPage : Page
    {
        public AmazonWarehouseManagementPage()
        {
            InitializeComponent();
            DataContext = new AmazonWarehouseManagementPageViewModel();
        }
    }
}
