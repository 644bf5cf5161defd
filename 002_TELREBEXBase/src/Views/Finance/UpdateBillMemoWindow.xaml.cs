/*
 * Loads the window's XAML and sets a new UpdateBillMemoViewModel as DataContext; the code-behind
 * adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    public partial class UpdateBillMemoWindow : Window
    {
        public UpdateBillMemoWindow()
        {
            InitializeComponent();
            DataContext = new UpdateBillMemoViewModel();
        }
    }
}
