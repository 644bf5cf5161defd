/*
 * Code-behind for a WPF window that binds its markup to its own OrderDetailWindowViewModel, closes
 * itself once it is disabled, and selects a text box's whole text when the box gets focus.
 */
using System.Windows;
using TELREBEX.Base.ViewModels.service;
using System.Windows.Controls;
using Common.Ext.Models;
using Newtonsoft.Json;

namespace TELREBEX.Base.Views.Service
{
    /// <summary>
    /// OrderDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDetailWindow : Window
    {
        public OrderDetailWindow()
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent, so the loaded bindings resolve against
            // this new view model, a separate one for each window.
            DataContext = new OrderDetailWindowViewModel();
        }

        private void MButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
         
        }

        /// <summary>
        /// The cast expects a bool new value, as IsEnabled has; when it turns false the window
        /// closes, so code that disables the window ends it.
        /// </summary>
        private void LoginWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool show = (bool)e.NewValue;
            if (!show)
            {
                this.Close();
            }
        }

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void BoxdataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        void ComboBox_SelectionChanged_1()
        {
           
        }
    }
}
