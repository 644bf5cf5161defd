/*
 * Builds the page's XAML components, then gives each new page its own ScheduleManagementViewModel
 * as data context.
 */
using TELREBEX.Base.ViewModels.Sys.SystemSetting;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Sys.SystemSetting
{
    public partial class ScheduleManagementPage : Page
    {
        public ScheduleManagementPage()
        {
            InitializeComponent();
            DataContext = new ScheduleManagementViewModel();
        }
    }
}
