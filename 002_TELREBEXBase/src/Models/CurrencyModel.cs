/*
 * Holds a selectable currency name and a nullable decimal exchange rate, each setter storing the
 * value and then notifying under its property name.
 */
using Common;

namespace TELREBEX.Base.Models
{
    public class CurrencyModel : Selectable
    {

        private string _name;

        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }
        private decimal? _exchangeRate;

        public decimal? ExchangeRate { get => _exchangeRate; set { _exchangeRate = value; RaisePropertyChanged("ExchangeRate"); } }  
    }
}
