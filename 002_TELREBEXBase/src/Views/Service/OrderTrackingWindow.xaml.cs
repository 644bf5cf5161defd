using System.Windows;
using TELREBEX.Base.ViewModels.service;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// Tracking records of one order; the caller sets Id on the DataContext.
    /// </summary>
    public partial class OrderTrackingWindow : Window
    {
        public OrderTrackingWindow()
        {
            InitializeComponent();
            DataContext = new OrderTrackingViewModel();
        }
    }
}
