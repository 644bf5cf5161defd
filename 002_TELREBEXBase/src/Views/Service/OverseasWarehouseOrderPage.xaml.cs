/*
 * Code-behind for a WPF page whose constructor only loads the content and bindings declared in its
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// OverseasWarehouseOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class OverseasWarehouseOrderPage : Page
    {
        public OverseasWarehouseOrderPage()
        {
            InitializeComponent();
        }
    }
}
