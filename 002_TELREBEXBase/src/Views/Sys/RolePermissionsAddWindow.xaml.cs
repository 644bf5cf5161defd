/*
 * Loads the window's XAML and sets a new RolePermissionsAddViewModel as DataContext; the
 * code-behind adds nothing else.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class RolePermissionsAddWindow : Window
    {
        public RolePermissionsAddWindow()
        {
            InitializeComponent();
            DataContext = new RolePermissionsAddViewModel();
        }
    }
}
