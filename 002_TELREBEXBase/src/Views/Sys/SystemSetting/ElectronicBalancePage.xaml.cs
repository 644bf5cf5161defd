/*
 * Builds this page's XAML components, then sets a new ElectronicBalanceViewModel as its data
 * context, so each page instance gets its own view model.
 */
using TELREBEX.Base.ViewModels.Sys.SystemSetting;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Sys.SystemSetting
{
    /// <summary>
    /// 电子秤
    /// </summary>
    public partial class ElectronicBalancePage : Page
    {
        public ElectronicBalancePage()
        {
            InitializeComponent();
            DataContext = new ElectronicBalanceViewModel();
        }

    }
}
