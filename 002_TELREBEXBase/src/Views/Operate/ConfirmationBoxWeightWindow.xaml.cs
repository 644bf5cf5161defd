/*
 * Code-behind for a WPF window that closes itself once it becomes disabled and selects a text
 * box's whole text when the box takes focus. The click and text-change handlers have empty bodies.
 */
using Common;
using Common.Models;

using System.Windows;
using System.Windows.Controls;

namespace TELREBEX.Base.Views.Operate
{
    /// <summary>
    /// ConfirmationBoxWeightWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmationBoxWeightWindow : Window
    {
        #region 变量

        #endregion

        #region 构造
        public ConfirmationBoxWeightWindow()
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
        /// Closing on disable lets the code holding this window dismiss it just by setting
        /// IsEnabled to false.
        /// </summary>
        private void LoginWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed as object and is cast to bool; going from disabled back to
            // enabled does nothing.
            if ((bool)e.NewValue == false)
            {
                this.Close();
            }
        }

      

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Selecting everything on focus makes the next keystrokes replace the old value instead of
        /// appending to it.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        #endregion

       
    }
}
