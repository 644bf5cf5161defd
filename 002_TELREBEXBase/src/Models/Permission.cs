/*
 * A selectable permission entry with a name, a code and a description, each raising change
 * notification when set. The second constructor turns a nullable flag into IsSelected.
 */
using Common;

namespace TELREBEX.Base.Models
{
    public class Permission : Selectable
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string _code;
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                this.RaisePropertyChanged("Code");
            }
        }

        public string _describe;
        public string Describe
        {
            get { return _describe; }
            set
            {
                _describe = value;
                this.RaisePropertyChanged("Describe");
            }
        }

        public Permission() : base() { }

        public Permission(string name, bool? isSelected)
        {
            Name = name;
            // A null flag counts as not selected: null gives false, true gives true and false
            // gives false. Code and Describe stay null.
            this.IsSelected = (isSelected != null) && (bool)isSelected;
        }
    }
}
