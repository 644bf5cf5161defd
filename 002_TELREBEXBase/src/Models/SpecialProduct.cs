/*
 * A selectable special-product entry with a numeric code and a name, both raising change
 * notification. It has no parameterless constructor, so every instance is built with a name and a
 * code.
 */
using Common;

namespace TELREBEX.Base.Models
{
    public class SpecialProduct : Selectable
    {
        private int? _code;
        /// <summary>
        /// Code
        /// </summary>
        public int? Code
        {
            get { return _code; }
            set
            {
                _code = value;
                this.RaisePropertyChanged("Code");
            }
        }

        private string _name;
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public SpecialProduct(string name, int? code)
        {
            this.Name = name;
            this.Code = code;
            // The two-argument form starts unselected, while the three-argument form takes the
            // initial selection from its flag.
            this.IsSelected = false;
        }

        public SpecialProduct(string name, int? code, bool IsSelected)
        {
            this.Name = name;
            this.Code = code;
            this.IsSelected = IsSelected;
        }
    }
}
