using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    /// <summary>
    /// Adds or edits one tracking configuration; the caller sets Id (null = add) on the DataContext.
    /// </summary>
    public partial class TrackSettingInputWindow : Window
    {
        public TrackSettingInputWindow()
        {
            InitializeComponent();
            DataContext = new TrackSettingInputViewModel();
        }
    }
}
