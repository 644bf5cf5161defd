using System.Windows;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// Works out the billable weight of an order; the caller sets OrderId, RealOrderVolume and ScaleWeight.
    /// </summary>
    public partial class CalculateVolumeWeightWindow : Window
    {
        public CalculateVolumeWeightWindow()
        {
            InitializeComponent();
        }
    }
}
