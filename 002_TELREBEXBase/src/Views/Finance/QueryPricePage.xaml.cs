/*
 * Builds the page from its XAML and binds it to a new QueryPricePageViewModel set as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels.Finance;

namespace TELREBEX.Base.Views.Finance
{
    public partial class QueryPricePage : Page
    {
        public QueryPricePage()
        {
            InitializeComponent();
            DataContext = new QueryPricePageViewModel();
        }
    }
}
