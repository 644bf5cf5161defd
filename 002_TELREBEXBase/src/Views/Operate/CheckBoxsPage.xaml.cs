using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// The check (box count) page; its view model is its DataContext as soon as it is built.
    /// </summary>
    public partial class CheckBoxsPage : Page
    {
        public CheckBoxsPage()
        {
            InitializeComponent();
        }
    }
}
