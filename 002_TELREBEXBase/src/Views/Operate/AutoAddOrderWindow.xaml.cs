/*
 * Code-behind for a WPF window that loads its markup and exposes one flag that callers can set or
 * read.
 */
using Common;
using Common.Models;
using Common.Model;
using Common.Service;
using Common.ViewModels;
using System.Windows;
using Microsoft.Win32;
using Common.Utils;
using Common.Extension;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// AutoAddOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoAddOrderWindow : Window
    {
        /// <summary>
        /// Starts false, and nothing in this class changes it.
        /// </summary>
        public bool IsAutoAdd { get; set; } = false;

        public AutoAddOrderWindow()
        {
            InitializeComponent();
        }
    }
}
