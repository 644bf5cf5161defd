using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// The bagging page: scanned boxes are put into bags and saved/pushed as packages.
    /// </summary>
    public partial class BaggingOffPage : Page
    {
        public BaggingOffPage()
        {
            InitializeComponent();
        }
    }
}
