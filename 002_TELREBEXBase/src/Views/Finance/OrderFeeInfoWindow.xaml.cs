using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Fee lines of one order; the callers set OrderId on the view model right after new.
    /// </summary>
    public partial class OrderFeeInfoWindow : Window
    {
        public OrderFeeInfoWindow()
        {
            InitializeComponent();
            DataContext = new OrderFeeInfoViewModel();
        }
    }
}
