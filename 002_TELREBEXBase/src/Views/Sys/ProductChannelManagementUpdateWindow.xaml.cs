/*
 * Loads the window's XAML, then sets a new ProductChannelManagementUpdateWindowViewModel as
 * DataContext, so each opened window has its own view model.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class ProductChannelManagementUpdateWindow : Window
    {
        public ProductChannelManagementUpdateWindow()
        {
            InitializeComponent();
            DataContext = new ProductChannelManagementUpdateWindowViewModel();
        }
    }
}
