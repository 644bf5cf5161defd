/*
 * Loads the price table through DataProvider.LoadPrice and maps each row, in table order, onto a
 * PriceModel. The models are returned as a list, with an optional empty item first.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class Price : CollectionMarkupExtension<PriceModel>
    {
        public override IList<PriceModel> ProvideValue()
        {
            var dt = DataProvider.LoadPrice();
            // The array is sized from the row count. An empty table gives an empty list, or only
            // the placeholder when Optional is set.
            var models = new PriceModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // CUSTOMS_FEE, FUEL_FEE and DISCOUNT are read as nullable decimals, STATUS as a
                // short, and the dates as non-nullable DateTime. Each named column must exist in
                // the row, or the indexer throws.
                models[i] = new PriceModel
                {
                    Id = dt.Rows[i]["ID"].Convert<int?>(),
                    Name = dt.Rows[i]["NAME"].Convert<string>(),
                    CustomsFee = dt.Rows[i]["CUSTOMS_FEE"].Convert<decimal?>(),
                    FuelFee = dt.Rows[i]["FUEL_FEE"].Convert<decimal?>(),
                    Discount = dt.Rows[i]["DISCOUNT"].Convert<decimal?>(),
                    CreateUser = dt.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = dt.Rows[i]["CREATE_DATE"].Convert<DateTime>(),
                    ModifyUser = dt.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate = dt.Rows[i]["MODIFY_DATE"].Convert<DateTime>(),
                    Status = dt.Rows[i]["STATUS"].Convert<short>(),
                    Memo = dt.Rows[i]["MEMO"].Convert<string>()
                };
            }
            var list = models.ToList();
            if (Optional)
            {
                // Only Name is set on the placeholder, so Id and the three fee fields keep their
                // defaults.
                list.Insert(0, new PriceModel { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
