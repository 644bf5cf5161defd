/*
 * Code-behind for a WPF page that only builds its visual tree from the markup, so its behaviour
 * lives in the XAML and whatever that XAML binds to.
 */
using Common;
using Common.Classes;
using Common.Extension;
using Common.Model;
using Common.Service;
using Common.Utils;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// ChargebackPage.xaml 的交互逻辑
    /// </summary>
    public partial class ChargebackPage : Page
    {
        #region 变量

        #endregion

        #region 构造
        public ChargebackPage()
        {
            // Loads the XAML-defined elements; named elements are null until this has run.
            InitializeComponent();
        }
        #endregion

    }
}
