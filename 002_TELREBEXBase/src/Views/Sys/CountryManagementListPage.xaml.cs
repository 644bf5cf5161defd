/*
 * Builds the page from its XAML and sets a new CountryManagementListPageViewModel as DataContext;
 * nothing else happens here.
 */
using System.Windows.Controls;
using System.Windows;
using TELREBEX.Base.ViewModels.Sys;

namespace TELREBEX.Base.Views.Sys
{
    public partial class CountryManagementListPage : Page
    {
        public CountryManagementListPage()
        {
            InitializeComponent();
            DataContext = new CountryManagementListPageViewModel();
        }
    }
}
