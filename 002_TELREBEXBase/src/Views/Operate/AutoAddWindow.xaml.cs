/*
 * Code-behind for a WPF window that loads its markup and carries two string properties that
 * callers can fill before showing it or read afterwards.
 */
using Common;
using Common.Models;

using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// AutoAddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoAddWindow : Window
    {
        #region 变量

        #endregion

        #region 构造
        public AutoAddWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region 方法

        #endregion

        #region 事件
       
        #endregion

        /// <summary>
        /// Plain auto-property without change notification, so a binding does not see later
        /// assignments.
        /// </summary>
        public string WaybillNumber { get; set; }
        public string BoxNum { get; set; }

    }
}
