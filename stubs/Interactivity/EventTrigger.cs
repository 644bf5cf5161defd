// Stand-in for System.Windows.Interactivity's EventTrigger: subscribes by reflection to the event EventName of the
// element it is attached to, and invokes each of its Actions with the event args.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public class EventTrigger : Animatable
    {
        /// <summary>
        /// Actions is a FreezableCollection of TriggerAction here, whereas the
        /// System.Windows.Interactivity trigger uses its own TriggerActionCollection.
        /// </summary>
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(FreezableCollection<TriggerAction>), typeof(EventTrigger), new PropertyMetadata());

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata(OnEventNameChanged));

        private DependencyObject _associatedObject;
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger()
        {
            var actions = new FreezableCollection<TriggerAction>();
            ((INotifyCollectionChanged)actions).CollectionChanged += OnActionsChanged;
            SetValue(ActionsPropertyKey, actions);
        }

        public FreezableCollection<TriggerAction> Actions
        {
            get { return (FreezableCollection<TriggerAction>)GetValue(ActionsProperty); }
        }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        // XAML may add the trigger to the element before or after it sets EventName and the actions,
        // so both orders end attached.
        internal void Attach(DependencyObject obj)
        {
            _associatedObject = obj;
            foreach (var action in Actions)
                action.Attach(obj);
            RegisterEvent();
        }

        private void OnActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject != null && e.NewItems != null)
                foreach (TriggerAction action in e.NewItems)
                    action.Attach(_associatedObject);
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EventTrigger)d).RegisterEvent();
        }

        private void RegisterEvent()
        {
            if (_event != null)
            {
                _event.RemoveEventHandler(_associatedObject, _handler);
                _event = null;
            }
            var eventName = EventName;
            if (_associatedObject == null || eventName == null)
                return;
            // The event is looked up only on the element the trigger is attached to.
            // System.Windows.Interactivity's EventTrigger can also listen on another object
            // through SourceObject or SourceName.
            var eventInfo = _associatedObject.GetType().GetEvent(eventName);
            if (eventInfo == null)
                throw new ArgumentException("No event " + eventName + " on " + _associatedObject.GetType().Name);
            // OnEvent's parameters are base types of every (object sender, XxxEventArgs e) handler's.
            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            eventInfo.AddEventHandler(_associatedObject, _handler);
            _event = eventInfo;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
                action.CallInvoke(e);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }
}
