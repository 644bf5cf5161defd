/*
 * Code-behind for a WPF page whose constructor only builds its markup. Its two parameterless
 * methods have empty bodies and take no event arguments, so only direct calls reach them.
 */
using Common;
using Common.Model;
using Common.Models;
using Common.Service;
using Common.Utils;
using Common.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Common.View;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using Common.Extension;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Newtonsoft.Json;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// PickupPage.xaml 的交互逻辑
    /// </summary>
    public partial class PickupPage : Page
    {
        #region 变量

        #endregion    
        #region 构造
        public PickupPage()
        {
            // Creates the XAML-defined elements; must run before any named element is used.
            InitializeComponent();            
        }
        #endregion

        #region 方法

        #endregion
        #region 事件

        /// <summary>
        /// Empty body; calling it changes nothing.
        /// </summary>
        private void DataGrid_SelectionChanged()
        {           
        }
        private void DataGrid_SelectionChanged_1()
        {            
        }
        #endregion
    }
}
