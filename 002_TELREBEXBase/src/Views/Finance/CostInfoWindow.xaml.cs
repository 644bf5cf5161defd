using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// The cost lines of one order; callers set OrderId on the DataContext right after new.
    /// </summary>
    public partial class CostInfoWindow : Window
    {
        public CostInfoWindow()
        {
            InitializeComponent();
            DataContext = new CostInfoViewModel();
        }
    }
}
