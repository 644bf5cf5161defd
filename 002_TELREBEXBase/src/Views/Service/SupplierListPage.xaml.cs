/*
 * Code-behind for a WPF page that only loads its markup, leaving behaviour to the XAML and its
 * bindings.
 */
using Common;
using Common.Model;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// SupplierListPage.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierListPage : Page
    {
        #region 变量

        #endregion

        #region 构造
        public SupplierListPage()
        {
            // Builds the page's elements from the XAML.
            InitializeComponent();
        }
        #endregion

        #region 方法
      
        #endregion
        #region 事件
     
        #endregion




    }
}
