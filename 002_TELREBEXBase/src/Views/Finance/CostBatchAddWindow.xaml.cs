using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Adds one cost type to many waybill numbers; true makes the caller re-query.
    /// </summary>
    public partial class CostBatchAddWindow : Window
    {
        public CostBatchAddWindow()
        {
            InitializeComponent();
            DataContext = new CostBatchAddViewModel();
        }
    }
}
