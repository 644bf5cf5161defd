/*
 * Code-behind for a WPF page that, when built, hooks the serial-port balance's reading callback so
 * that each weight it reports is written into the page's view model.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Model;
using Common.Models;
using Common.ViewModels;
using Common.Service;
using Common;
using Microsoft.Win32;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Common.Classes;
using Newtonsoft.Json;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// OrderWeighedPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderWeighedPage : Page
    {
        #region 变量

        #endregion
        #region 构造
        public OrderWeighedPage()
        {
            InitializeComponent();           
            // Dispatcher.Invoke runs the assignment on the UI thread in case the callback fires
            // elsewhere. DataContext is read and cast at each reading, so it must be an
            // OrderWeightPageViewModel by then. Plain assignment replaces any callback set before.
            Utils.ElectronicBalanceSerialPort.DataReceived = weight => Application.Current.Dispatcher.Invoke(() => ((ViewModels.Operate.OrderWeightPageViewModel)DataContext).NewWeight = weight);
        }
        #endregion

    }
}
