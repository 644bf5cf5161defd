using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// TELREBEX order list (menu TelrebexOrderReview), joined to IndexPageViewModel.
    /// </summary>
    public partial class OrderListPage : Page
    {
        public OrderListPage()
        {
            InitializeComponent();
        }
    }
}
