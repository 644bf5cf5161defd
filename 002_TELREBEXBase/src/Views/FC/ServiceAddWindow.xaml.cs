/*
 * Loads the window's XAML and gives it a new ServiceAddWindowViewModel as DataContext for its
 * bindings.
 */
using System.Windows;
using TELREBEX.Base.ViewModels.FC;

namespace TELREBEX.Base.Views.FC
{
    public partial class ServiceAddWindow : Window
    {
        public ServiceAddWindow()
        {
            InitializeComponent();
            DataContext = new ServiceAddWindowViewModel();
        }
    }
}
