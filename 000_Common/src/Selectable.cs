using Microsoft.Practices.Prism.ViewModel;

namespace Common
{
    /// <summary>
    /// Base of the bindable models that can be ticked in a list.
    /// </summary>
    public class Selectable : NotificationObject
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
