/*
 * Holds one destination record whose six values (Id, Name, PostcodeExpression, PhoneExpression,
 * Code, Alias) are each stored in a private field and then announced through the inherited
 * RaisePropertyChanged under the property's own name.
 */
namespace Common.Price.Models
{
    public class DestinationModel:Selectable
    {
        private int? _id;

        public int? Id
        {
            get { return _id; }
            set
            {
                // The field is written before the notification, so a handler that reads Id already
                // sees the new value; there is no equality check, so assigning the same value
                // still notifies.
                _id = value;
                base.RaisePropertyChanged("Id");
            }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                base.RaisePropertyChanged("Name");
            }
        }
        private string _postcodeExpression;

        public string PostcodeExpression
        {
            get { return _postcodeExpression; }
            set
            {
                // The string literal must match the property name, so renaming the property means
                // changing it too.
                _postcodeExpression = value;
                base.RaisePropertyChanged("PostcodeExpression");
            }
        }
        private string _phoneExpression;

        public string PhoneExpression
        {
            get { return _phoneExpression; }
            set
            {
                _phoneExpression = value;
                base.RaisePropertyChanged("PhoneExpression");
            }
        }

        private string _code;

        public string Code
        {
            get { return _code; }
            set { _code = value;
                base.RaisePropertyChanged("Code");
            }
        }
        private string _alias;

        public string Alias
        {
            get { return _alias; }
            // The value is stored as given, with null and empty strings kept unchanged.
            set { _alias = value;
                base.RaisePropertyChanged("Alias");
            }
        }

    }
}
