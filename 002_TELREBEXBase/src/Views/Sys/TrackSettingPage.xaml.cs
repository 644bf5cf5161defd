using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    /// <summary>
    /// Tracking configuration list (menu TrackingConfig).
    /// </summary>
    public partial class TrackSettingPage : Page
    {
        public TrackSettingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keyword search through the view model's SearchAction.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as TrackSettingViewModel).SearchAction(KeyWords.Text);
        }
    }
}
