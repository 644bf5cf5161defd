/*
 * A bindable record of one price entry: a path, the weight and three dimensions, a price and a
 * total, a description, and a city and postcode. Every setter stores the value and raises change
 * notification under the property's own name. There is no check for an unchanged value, so
 * assigning the same value still notifies.
 */
namespace TELREBEX.Base.Models
{
    public class PriceList : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _path;

        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
                // The notification string must match the property name exactly, or bindings to
                // Path will not refresh.
                this.RaisePropertyChanged("Path");
            }
        }

        /// <summary>
        /// The numeric fields are nullable decimals, so null means no value was given rather than
        /// zero. A bound view sees null and 0 differently.
        /// </summary>
        private decimal? _weight;

        public decimal? Weight
        {
            get
            {
                return _weight;
            }

            set
            {
                _weight = value;
                this.RaisePropertyChanged("Weight");
            }
        }

        private decimal? _length;

        public decimal? Length
        {
            get
            {
                return _length;
            }

            set
            {
                _length = value;
                this.RaisePropertyChanged("Length");
            }
        }

        private decimal? _width;

        public decimal? Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
                this.RaisePropertyChanged("Width");
            }
        }

        private decimal? _height;

        public decimal? Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
                this.RaisePropertyChanged("Height");
            }
        }

        private decimal? _price;

        public decimal? Price
        {
            get
            {
                return _price;
            }

            set
            {
                _price = value;
                this.RaisePropertyChanged("Price");
            }
        }

        private string _des;

        public string Des
        {
            get
            {
                return _des;
            }

            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }

        private string _city;

        public string City
        {
            get
            {
                return _city;
            }

            set
            {
                _city = value;
                this.RaisePropertyChanged("City");
            }
        }

        private string _postCode;

        public string PostCode
        {
            get
            {
                return _postCode;
            }

            set
            {
                _postCode = value;
                this.RaisePropertyChanged("PostCode");
            }
        }

        /// <summary>
        /// TotalValue is a plain stored value. Nothing in this class derives it from Price, Weight
        /// or the dimensions, so whoever fills the record must set it.
        /// </summary>
        private decimal? _totalValue;

        public decimal? TotalValue
        {
            get { return _totalValue; }
            set
            {
                _totalValue = value;
                this.RaisePropertyChanged("TotalValue");
            }
        }
    }
}
