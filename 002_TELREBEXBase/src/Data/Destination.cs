/*
 * Maps the destination rows from DataProvider.LoadDestination to DestinationModel items with an
 * id, a code, and Chinese and English names. With Optional set, an "all" entry heads the list
 * instead of a "none" one.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    public class Destination : CollectionMarkupExtension<DestinationModel>
    {
        public override IList<DestinationModel> ProvideValue()
        {
            var dt = DataProvider.LoadDestination();
            var result = new DestinationModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                result[i] = new DestinationModel()
                {
                    Id = Converter.Convert<long?>(dt.Rows[i]["ID"]),
                    Code = Converter.Convert<string>(dt.Rows[i]["CODE"]),
                    Cname = Converter.Convert<string>(dt.Rows[i]["CNAME"]),
                    Ename = Converter.Convert<string>(dt.Rows[i]["ENAME"])
                };
            }
            var destinationModels = result.ToList();
            if (this.Optional)
            {
                // The "all" entry has a null Id and an empty Code, and both name fields get the
                // same localized text, so it reads the same whichever name a view displays.
                destinationModels.Insert(0, new DestinationModel()
                {
                    Id = null,
                    Code = "",
                    Cname = Language.Get("Lang.All"),
                    Ename = Language.Get("Lang.All")
                });
            }
            return destinationModels;
        }
    }
}
