/*
 * Builds the page from its XAML and binds it to a new ExchangeRateSettingPageViewModel set as
 * DataContext.
 */
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.CF;

namespace TELREBEX.Base.Views.Sys
{
    public partial class ExchangeRateSettingPage : Page
    {
        public ExchangeRateSettingPage()
        {
            InitializeComponent();
            DataContext = new ExchangeRateSettingPageViewModel();
        }
    }
}
