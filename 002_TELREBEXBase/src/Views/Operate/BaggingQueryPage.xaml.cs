using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// The bagging query page: packages (master) and the SKUs of the selected package (detail).
    /// </summary>
    public partial class BaggingQueryPage : Page
    {
        public BaggingQueryPage()
        {
            InitializeComponent();
        }
    }
}
