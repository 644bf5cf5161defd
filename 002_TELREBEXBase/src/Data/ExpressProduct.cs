/*
 * Converts the rows from DataProvider.LoadExpressModel into ExpressModel items with an id, code,
 * name and status, keeping row order. When Optional is set, it puts a name-only "none" entry
 * first.
 */
using System.Collections.Generic;
using Common;
using Common.Models;
using Common.Utils;
using System.Collections;
using System.Linq;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 运营产品
    /// </summary>
    public class ExpressProduct : CollectionMarkupExtension<ExpressModel>
    {
        public override IList<ExpressModel> ProvideValue()
        {
            var dt = DataProvider.LoadExpressModel();
            var result = new ExpressModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                result[i] = new ExpressModel()
                {
                    Id = Converter.Convert<int?>(dt.Rows[i]["ID"]),
                    Code = Converter.Convert<string>(dt.Rows[i]["CODE"]),
                    Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    Status = Converter.Convert<int?>(dt.Rows[i]["STATUS"])
                };
            }
            var ExpressModels = result.ToList();
            if (this.Optional)
            {
                // The placeholder leaves Id, Code and Status unset and sets only the localized
                // Name.
                ExpressModels.Insert(0, new ExpressModel()
                {
                    Name = Language.Get("Lang.None")
                });
            }
            return ExpressModels;
        }
    }
}
