/*
 * Loads the window's XAML and sets a new SetCreditLineViewModel as DataContext, so each opened
 * window gets its own instance.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views.Customer
{
    public partial class SetCreditLineWindow : Window
    {
        public SetCreditLineWindow()
        {
            InitializeComponent();
            DataContext = new SetCreditLineViewModel();
        }
    }
}
