/*
 * Loads the window's XAML and sets a new PriceRuleWindowViewModel as DataContext; the code-behind
 * adds nothing else.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class PriceRuleWindow : Window
    {
        public PriceRuleWindow()
        {
            InitializeComponent();
            DataContext = new PriceRuleWindowViewModel();
        }
    }
}
