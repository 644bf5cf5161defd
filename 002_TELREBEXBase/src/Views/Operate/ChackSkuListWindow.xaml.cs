using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Shows the scanned SKUs of an order; the caller sets OrderId on its view model.
    /// </summary>
    public partial class ChackSkuListWindow : Window
    {
        public ChackSkuListWindow()
        {
            InitializeComponent();
        }
    }
}
