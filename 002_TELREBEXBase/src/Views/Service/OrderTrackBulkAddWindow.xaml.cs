using System.Windows;
using TELREBEX.Base.ViewModels.service;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// Adds a tracking record to many orders; the caller sets WaybillNum on the DataContext.
    /// </summary>
    public partial class OrderTrackBulkAddWindow : Window
    {
        public OrderTrackBulkAddWindow()
        {
            InitializeComponent();
            DataContext = new OrderTrackBulkAddViewModel();
        }
    }
}
