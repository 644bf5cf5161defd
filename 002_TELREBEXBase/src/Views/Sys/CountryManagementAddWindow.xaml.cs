/*
 * Loads the window's XAML, then sets a new CountryManagementAddWindowViewModel as DataContext; the
 * code-behind adds no other logic.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class CountryManagementAddWindow : Window
    {
        public CountryManagementAddWindow()
        {
            InitializeComponent();
            DataContext = new CountryManagementAddWindowViewModel();
        }
    }
}
