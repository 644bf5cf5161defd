using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Asks for the SKUs (one per line) and the label paper; the caller reads PrintSkuData of its view model.
    /// </summary>
    public partial class PrintSkuWindow : Window
    {
        public PrintSkuWindow()
        {
            InitializeComponent();
        }
    }
}
