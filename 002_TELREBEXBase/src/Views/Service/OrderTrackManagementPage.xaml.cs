/*
 * Code-behind for a WPF page whose constructor only loads the content and bindings declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// OrderTrackManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderTrackManagementPage : Page
    {
        public OrderTrackManagementPage()
        {
            InitializeComponent();
        }
    }
}
