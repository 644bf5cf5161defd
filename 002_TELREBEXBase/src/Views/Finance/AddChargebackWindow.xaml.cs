/*
 * Loads the window's XAML and sets a new AddChargebackWindowViewModel as DataContext; the
 * code-behind adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    public partial class AddChargebackWindow : Window
    {
        public AddChargebackWindow()
        {
            InitializeComponent();
            DataContext = new AddChargebackWindowViewModel();
        }
    }
}
