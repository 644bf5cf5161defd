/*
 * Builds the page from its XAML only; no DataContext is set here.
 */
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Sys
{
    public partial class SystemSettingPage : Page
    {
        public SystemSettingPage()
        {
            InitializeComponent();
        }
    }
}
