using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Common.Utils
{
    public static class Toast
    {
        /// <summary>
        /// Shows the message in a small window that closes by itself after two seconds; it does
        /// not block or take the focus.
        /// </summary>
        public static void Show(string message)
        {
            Window window = new Window
            {
                Content = new TextBlock { Text = message, Margin = new Thickness(20, 10, 20, 10) },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true
            };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }
}
