// Stand-in for System.Windows.Interactivity's Interaction: the attached Triggers collection of an element.
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name, as in the real library, so that XAML goes through GetTriggers,
        // which creates the collection on first use and attaches each trigger added to it.
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(FreezableCollection<EventTrigger>), typeof(Interaction), new PropertyMetadata());

        public static FreezableCollection<EventTrigger> GetTriggers(DependencyObject obj)
        {
            var triggers = (FreezableCollection<EventTrigger>)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new FreezableCollection<EventTrigger>();
                ((INotifyCollectionChanged)triggers).CollectionChanged += (sender, e) =>
                {
                    if (e.NewItems != null)
                        foreach (EventTrigger trigger in e.NewItems)
                            trigger.Attach(obj);
                };
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
