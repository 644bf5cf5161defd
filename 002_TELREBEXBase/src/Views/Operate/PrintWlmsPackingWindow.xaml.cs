using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Asks for the waybill and the number of copies; the caller reads PrintData of its view model.
    /// </summary>
    public partial class PrintWlmsPackingWindow : Window
    {
        public PrintWlmsPackingWindow()
        {
            InitializeComponent();
        }
    }
}
