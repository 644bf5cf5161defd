/*
 * Code-behind for a WPF window that loads its markup and holds a SKU string and an optional weight
 * for callers to set or read.
 */
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Model;
using Common.Models;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// UpdateSkuWeightWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSkuWeightWindow : Window
    {
        #region 属性

        public string Sku { get; set; }
        /// <summary>
        /// Nullable decimal that stays null until something assigns it.
        /// </summary>
        public decimal? Weight { get; set; }
        #endregion

        #region 构造
        public UpdateSkuWeightWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
