/*
 * Provides an attached IsFocused property that lets a view model move keyboard focus to an element
 * and also see when the element gains or loses focus. Setting it to true focuses the element.
 * Handlers attached on the first change write true or false back as real focus moves, so a two-way
 * binding follows the element.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace TELREBEX.Base.Utils
{
    public static class FocusBehavior
    {
        static ConditionalWeakTable<UIElement, RoutedEventHandler> handlers = new ConditionalWeakTable<UIElement, RoutedEventHandler>();

        /// <summary>
        /// The default is null rather than false, so binding an initial false still counts as a
        /// change and attaches the focus handlers.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool?), typeof(FocusBehavior),
                new UIPropertyMetadata
                {
                    DefaultValue = null,
                    PropertyChangedCallback = (s, e) =>
                    {
                        var uie = (UIElement)s;

                        // Focus handlers are attached once per element, on the first change; the
                        // table holds each attached element only weakly.
                        if (!handlers.TryGetValue(uie, out _))
                            Attach(uie);

                        // Setting false only updates the value; it does not take focus away from
                        // the element.
                        if ((bool?)e.NewValue == true)
                        {
                            uie.Focus();
                            Keyboard.Focus(uie);
                        }
                    }
                });

        public static bool? GetIsFocused(DependencyObject obj)
        {
            return (bool?)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool? value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        static void Attach(UIElement sender)
        {
            RoutedEventHandler handler = (s, e) =>
            {
                var uie = (UIElement)s;
                // Writing the value back re-enters the change callback; on true, that callback
                // calls Focus again on an element that already has focus.
                if (e.RoutedEvent == UIElement.GotFocusEvent)
                    uie.SetValue(IsFocusedProperty, true);
                if (e.RoutedEvent == UIElement.LostFocusEvent)
                    uie.SetValue(IsFocusedProperty, false);
            };

            sender.GotFocus += handler;
            sender.LostFocus += handler;

            handlers.Add(sender, handler);
        }
    }
}
