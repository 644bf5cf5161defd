/*
 * Code-behind for a WPF window that loads its XAML and then binds it to a new
 * OverseasWarehouseOrderDetailWindowViewModel.
 */
using System.Windows;
using TELREBEX.Base.ViewModels.service;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// OverseasWarehouseOrderDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OverseasWarehouseOrderDetailWindow : Window
    {
        public OverseasWarehouseOrderDetailWindow()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the markup's bindings resolve against this
            // instance, one per window.
            DataContext = new OverseasWarehouseOrderDetailWindowViewModel();
        }
    }
}
