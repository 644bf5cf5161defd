using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class UserSettingPasswordWindow : Window
    {
        public UserSettingPasswordWindow()
        {
            InitializeComponent();
            // Callers reach this view model through DataContext to set Id before ShowDialog.
            DataContext = new UserSettingPpasswordViewModel();
        }
    }
}
