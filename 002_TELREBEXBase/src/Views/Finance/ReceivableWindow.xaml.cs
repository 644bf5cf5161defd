/*
 * WPF window code-behind that loads its XAML and passes selection changes to its view model, which
 * recomputes a remaining amount.
 */
using TELREBEX.Base.ViewModels.Finance;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// ReceivableWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReceivableWindow : Window
    {
        public ReceivableWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sender and event data are ignored; DataContext must be a ReceivableViewModel, or the
        /// as-cast yields null and the call throws.
        /// </summary>
        private void SomeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (this.DataContext as ReceivableViewModel).FindRemainAmount();
        }
    }
}
