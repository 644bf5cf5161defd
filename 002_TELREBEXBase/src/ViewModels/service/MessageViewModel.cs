/*
 * Holds a bindable response string, raising Prism change notification on each assignment.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.service
{
    public class MessageViewModel : NotificationObject
    {
        private string _response;
        public string Response
        {
            get { return _response; }
            // No equality check, so reassigning the same value still notifies listeners.
            set { _response = value; RaisePropertyChanged("Response"); }
        }
    }
}
