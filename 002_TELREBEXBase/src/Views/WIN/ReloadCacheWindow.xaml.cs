/*
 * Window that at run time loads its XAML and binds to a new ReloadCacheViewModel, skipping both in
 * a designer.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views.WIN
{
    /// <summary>
    /// ReloadCacheWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReloadCacheWindow : Window
    {
        public ReloadCacheWindow()
        {
            // In a XAML designer this is false, so the view model constructor never runs there.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                InitializeComponent();
                ReloadCacheViewModel vm = new ReloadCacheViewModel();
            
                this.DataContext = vm;
            }
        }
    }
}
