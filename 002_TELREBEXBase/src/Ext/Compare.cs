/*
 * Provides two XAML helpers for WPF. Compare is a set of attached properties: assigning NewValue
 * or OldValue on any element recomputes that element's Equal from the two current values.
 * ExInvokeCommandAction is a trigger action that, when its trigger fires, packs the associated
 * object, its CommandParameter and the event arguments into an ExCommandParameter. It then runs a
 * command taken from Command or, failing that, from the associated object's public ICommand
 * property named by CommandName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System;
using System.Windows.Markup;
using System.Reflection;
using ConvertCommon=Common.ConvertCommon;
using Common.Windows;
using Common.Controllers.Models;
using Common.Models;
using Common.Extension;

namespace TELREBEX.Base.Ext
{
    public class Compare : DependencyObject
    {

        /// <summary>
        /// NewValue and OldValue share OnValueChanged, so a change to either one re-reads both and
        /// rewrites Equal.
        /// </summary>
        public static readonly DependencyProperty NewValueProperty =
            DependencyProperty.RegisterAttached("NewValue", typeof(Object), typeof(Compare),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValueChanged)));


        public static readonly DependencyProperty OldValueProperty =
            DependencyProperty.RegisterAttached("OldValue", typeof(Object), typeof(Compare),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// Equal has no callback and defaults to null; it stays null until NewValue or OldValue
        /// first changes, and a value set on it directly is overwritten by the next change.
        /// </summary>
        public static readonly DependencyProperty EqualProperty =
            DependencyProperty.RegisterAttached("Equal", typeof(bool?), typeof(Compare), new PropertyMetadata());

        public static object GetNewValue(DependencyObject obj)
        {
            return (object)obj.GetValue(NewValueProperty);
        }

        public static void SetNewValue(DependencyObject obj, object value)
        {
            obj.SetValue(NewValueProperty, value);
        }

        public static object GetOldValue(DependencyObject obj)
        {
            return (object)obj.GetValue(OldValueProperty);
        }

        public static void SetOldValue(DependencyObject obj, object value)
        {
            obj.SetValue(OldValueProperty, value);
        }

        public static bool? GetEqual(DependencyObject obj)
        {
            return (bool?)obj.GetValue(EqualProperty);
        }

        public static void SetEqual(DependencyObject obj, bool? value)
        {
            obj.SetValue(EqualProperty, value);
        }

        /// <summary>
        /// Both null gives true and exactly one null gives false; otherwise the result is that of
        /// Equals, e.g. NewValue "A" with OldValue "A" gives true, and "A" with null gives false.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var newValue = GetNewValue(obj);
            var oldValue = GetOldValue(obj);
            if (newValue == null && oldValue == null)
            {
                SetEqual(obj, true);
            }
            else if (newValue != null && oldValue != null)
            {
                // Uses the new value's own Equals, so boxed values must share a type: a boxed int
                // 5 against a boxed long 5 gives false.
                if (newValue.Equals(oldValue))
                {
                    SetEqual(obj, true);
                }
                else
                {
                    SetEqual(obj, false);
                }
            }
            else
            {
                SetEqual(obj, false);
            }
        }
    }

    public class ExInvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ExInvokeCommandAction), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExInvokeCommandAction), null);

        /// <summary>
        /// The property wraps reads and writes in the Freezable preamble and postscript calls; the
        /// setter skips them, and so raises no change, when the value is unchanged.
        /// </summary>
        private string commandName;

        public string CommandName
        {
            get
            {
                base.ReadPreamble();
                return this.commandName;
            }
            set
            {
                if (this.CommandName != value)
                {
                    base.WritePreamble();
                    this.commandName = value;
                    base.WritePostscript();
                }
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// When the trigger's parameter is not EventArgs, the packed EventArgs is null; nothing
        /// runs if there is no associated object or no command, or if CanExecute returns false.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject != null)
            {
                ICommand command = ResolveCommand();

                var cep = new ExCommandParameter() { Sender = AssociatedObject, Parameter = GetValue(CommandParameterProperty), EventArgs = parameter as EventArgs };

                if (command != null && command.CanExecute(cep))
                {
                    command.Execute(cep);
                }
            }
        }

        /// <summary>
        /// An explicit Command always wins; otherwise public instance properties are searched by
        /// exact, case-sensitive name, and the loop does not stop at a match, so the last matching
        /// property read is used. A null CommandName matches nothing and yields null.
        /// </summary>
        private ICommand ResolveCommand()
        {
            ICommand command = null;
            if (Command != null)
            {
                command = Command;
            }
            else if (AssociatedObject != null)
            {
                foreach (var candidate in AssociatedObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (typeof(ICommand).IsAssignableFrom(candidate.PropertyType)
                        && string.Equals(candidate.Name, CommandName, StringComparison.Ordinal))
                    {
                        command = (ICommand)candidate.GetValue(AssociatedObject, null);
                    }
                }
            }
            return command;
        }
    }

    public class ExCommandParameter
    {
        public DependencyObject Sender { get; set; }
        public EventArgs EventArgs { get; set; }
        public object Parameter { get; set; }
    }
}
