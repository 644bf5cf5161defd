/*
 * Code-behind for a WPF page whose constructor only loads the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Order
{
    /// <summary>
    /// OrderList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderList : Page
    {
        public OrderList()
        {
            InitializeComponent();
        }
    }
}
