using System.Windows;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// Picks unpaid bills of one service provider; the caller sets ServiceProviderId on the
    /// DataContext and reads DataRows after true.
    /// </summary>
    public partial class BillSelectWindow : Window
    {
        public BillSelectWindow()
        {
            InitializeComponent();
            DataContext = new BillSelectWindowViewModel();
        }
    }
}
