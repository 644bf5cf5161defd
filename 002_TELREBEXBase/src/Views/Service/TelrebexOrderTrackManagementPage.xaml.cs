using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// TelrebexOrderTrackManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class TelrebexOrderTrackManagementPage : Page
    {
        /// <summary>
        /// Page for tracking orders in TELREBEX shipments.
        /// </summary>
        public TelrebexOrderTrackManagementPage()
        {
            InitializeComponent();
        }
    }
}
