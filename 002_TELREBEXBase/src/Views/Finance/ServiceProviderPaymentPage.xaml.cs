/*
 * WPF page code-behind whose constructor loads the XAML markup and adds no further behavior.
 */
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// ServiceProviderPaymentPage.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceProviderPaymentPage : Page
    {
        public ServiceProviderPaymentPage()
        {
            InitializeComponent();
        }
    }
}
