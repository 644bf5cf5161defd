/*
 * Holds a selectable goods type pairing a name with a nullable integer code.
 */
using Common;

namespace TELREBEX.Base.Models
{
    public class GoodType : Selectable
    {
        private int? _code;
        public int? Code { get => _code; set { _code = value; RaisePropertyChanged("Code"); } }
        private string _name;
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }

        /// <summary>
        /// Both constructors assign through the properties, so each one raises its notification;
        /// this overload always starts unselected.
        /// </summary>
        public GoodType(string name, int? code)
        {
            this.Name = name;
            this.Code = code;
            base.IsSelected = false;
        }
        public GoodType(string name, int? code, bool IsSelected)
        {
            this.Name = name;
            this.Code = code;
            base.IsSelected = IsSelected;
        }
    }
}
