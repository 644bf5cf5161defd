/*
 * One editable connection property: a name, a note and a value, where only the value raises change
 * notification.
 */
namespace TELREBEX.Base.Models
{
    public class ServiceProviderConnectionProperty : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _name;

        /// <summary>
        /// The Name and Memo setters raise nothing, so a view bound to them keeps the old text
        /// after they change.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        private string _memo;

        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }  
    }
}
