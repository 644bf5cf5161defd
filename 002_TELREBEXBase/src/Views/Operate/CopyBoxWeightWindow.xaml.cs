using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Copies one box's weight and size to a range of box numbers; the caller sets OrderId, BoxNum and Map.
    /// </summary>
    public partial class CopyBoxWeightWindow : Window
    {
        public CopyBoxWeightWindow()
        {
            InitializeComponent();
        }
    }
}
