using System.Windows;
using TELREBEX.Base.ViewModels.service;

namespace TELREBEX.Base.Views.WIN.Order
{
    /// <summary>
    /// Boxes and SKUs of one order's supplier list; the caller sets OrderId (null = add) on the DataContext.
    /// </summary>
    public partial class SupplierListAddWindow : Window
    {
        public SupplierListAddWindow()
        {
            InitializeComponent();
            DataContext = new SupplierListAddWindowViewModel();
        }
    }
}
