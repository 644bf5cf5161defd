/*
 * Builds this page's XAML components, then sets a new TextToSpeechViewModel as its data context,
 * so each page instance gets its own view model.
 */
using TELREBEX.Base.ViewModels.Sys.SystemSetting;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Sys.SystemSetting
{
    /// <summary>
    /// 文字转语音
    /// </summary>
    public partial class TextToSpeechPage : Page
    {
        public TextToSpeechPage()
        {
            InitializeComponent();
            DataContext = new TextToSpeechViewModel();
        }

    }
}
