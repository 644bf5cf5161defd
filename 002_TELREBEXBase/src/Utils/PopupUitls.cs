/*
 * Shows a short animated message inside a window that uses the application's
 * CustomAlertWindowTemplete control template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELREBEX.Base.Utils
{
    public class PopupUitls
    {
        public static void ShowAlert(Window win, String msg)
        {

            try
            {
                // The named border is looked up in the template as applied to win, so the window
                // must use this template. If the template, the border or a TextBlock as the
                // border's first child is missing, nothing happens. Exceptions are rethrown to the
                // caller.
                ControlTemplate template = Application.Current.Resources["CustomAlertWindowTemplete"] as ControlTemplate;
                if (template != null)
                {
                    Border alertBorder = template.FindName("alertBorder", win) as Border;
                    if (alertBorder != null)
                    {
                        DependencyObject textBlock = VisualTreeHelper.GetChild(alertBorder, 0);
                        if (textBlock != null && textBlock is TextBlock)
                        {
                            (textBlock as TextBlock).Text = msg;
                            (alertBorder.Resources["alertStoryboard"] as Storyboard).Begin();
                        }
                    }

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
