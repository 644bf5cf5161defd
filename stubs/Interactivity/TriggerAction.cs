// Stand-in for System.Windows.Interactivity's TriggerAction and TriggerAction<T>: an action that a trigger attaches
// to an element and invokes with the event args. Freezable (Animatable) as in the real library, so that bindings
// on actions find the element's DataContext through the inheritance context.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Animatable
    {
        private DependencyObject _associatedObject;

        protected DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        internal void Attach(DependencyObject obj)
        {
            _associatedObject = obj;
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
