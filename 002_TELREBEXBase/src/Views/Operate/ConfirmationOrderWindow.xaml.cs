/*
 * Code-behind for a WPF window that closes itself when disabled and selects a text box's full
 * contents on focus. Its click and text-change handlers have empty bodies.
 */
using Common;
using Common.Models;

using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// ConfirmationOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmationOrderWindow : Window
    {
        #region 变量

        #endregion

        #region 构造
        public ConfirmationOrderWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region 方法

        #endregion

        #region 事件
        private void MButton_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Setting IsEnabled to false from outside closes the window, so callers don't need to call
        /// Close themselves.
        /// </summary>
        private void LoginWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is boxed and cast to bool; only the change to disabled acts.
            if ((bool)e.NewValue == false)
            {
                this.Close();
            }
        }

      

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// With all text selected on focus, typing overwrites the previous entry rather than adding
        /// to it.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        #endregion

       
    }
}
