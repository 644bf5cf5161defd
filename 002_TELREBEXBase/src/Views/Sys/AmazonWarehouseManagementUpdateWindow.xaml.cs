/*
 * Loads the window's XAML, then sets a new AmazonWarehouseManagementUpdateWindowViewModel as
 * DataContext, so each opened window has its own view model.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class AmazonWarehouseManagementUpdateWindow : Window
    {
        public AmazonWarehouseManagementUpdateWindow()
        {
            InitializeComponent();
            DataContext = new AmazonWarehouseManagementUpdateWindowViewModel();
        }
    }
}
