/*
 * WPF page code-behind; construction loads the markup-defined content and nothing else runs here.
 */
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// TelrebexCostManagementPage.xaml 的交互逻辑
    /// </summary>
    public partial class TelrebexCostManagementPage : Page
    {
        public TelrebexCostManagementPage()
        {
            InitializeComponent();
        }
    }
}
