/*
 * WPF page code-behind; constructing it loads the XAML markup and adds no behavior.
 */
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// OrderFeePage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFeePage : Page
    {
        public OrderFeePage()
        {
            InitializeComponent();
        }
    }
}
