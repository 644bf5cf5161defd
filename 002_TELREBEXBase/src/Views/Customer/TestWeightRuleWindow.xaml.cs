/*
 * Loads the window's XAML, then sets a new TestWeightWindowViewModel as DataContext; this
 * code-behind holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModel.Customer;

namespace TELREBEX.Base.Views.Customer
{
    public partial class TestWeightRuleWindow : Window
    {
        public TestWeightRuleWindow()
        {
            InitializeComponent();
            DataContext = new TestWeightWindowViewModel();
        }
    }
}
