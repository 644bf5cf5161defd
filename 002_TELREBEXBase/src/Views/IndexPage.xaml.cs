/*
 * Code-behind for a WPF page that loads its XAML content when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views
{
    /// <summary>
    /// IndexPage.xaml 的交互逻辑
    /// </summary>
    public partial class IndexPage : Page
    {
        public IndexPage()
        {
            // InitializeComponent builds the markup's element tree and attaches the handlers it
            // names, such as Page_Loaded.
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
