// Stand-in for System.Windows.Interactivity's InvokeCommandAction: runs Command with CommandParameter (not the
// event args) when the command can execute.
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), null);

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
        /// Unlike the library's action, there is no CommandName lookup on the element: only Command
        /// is run.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var command = Command;
            if (AssociatedObject != null && command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }
}
