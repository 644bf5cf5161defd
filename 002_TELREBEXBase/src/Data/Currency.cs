/*
 * Turns the currency rows from DataProvider.LoadCurrency into CurrencyModel items that carry a
 * name and an exchange rate, in row order, with an optional "none" entry in front.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 币种
    /// </summary>
    public class Currency : CollectionMarkupExtension<CurrencyModel>
    {
        public override IList<CurrencyModel> ProvideValue()
        {
            var dt = DataProvider.LoadCurrency();
            var result = new CurrencyModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // ExchangeRate is typed decimal?, so a model can carry a missing rate rather than
                // a numeric one.
                result[i] = new CurrencyModel()
                {                    
                    Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    ExchangeRate = Converter.Convert<decimal?>(dt.Rows[i]["EXCHANGE_RATE"])
                };
            }
            var listCurrency = result.ToList();
            if (this.Optional)
            {
                // The "none" entry has no exchange rate and sits at index 0, ahead of every loaded
                // currency.
                listCurrency.Insert(0, new CurrencyModel()
                {
                    Name = Language.Get("Lang.None")
                });
            }
            return listCurrency;
        }
    }
}
