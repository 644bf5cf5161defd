/*
 * Builds the express-model group list from DataProvider.LoadExpressModelGroup, keeping only each
 * row's NAME as a StringEntry Name. Value is never set, so the real groups and the optional "none"
 * entry all carry only a name.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 运营产品
    /// </summary>
    public class ExpressModelGroup : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var dt = DataProvider.LoadExpressModelGroup();
            var result = new StringEntry[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Name also serves as the identifier here, since no Value is copied from the row.
                result[i] = new StringEntry()
                {
                    Name = Converter.Convert<string>(dt.Rows[i]["NAME"])
                };
            }
            var expressModelGroups = result.ToList();
            if (this.Optional)
            {
                expressModelGroups.Insert(0, new StringEntry()
                {
                    Name = Language.Get("Lang.None")
                });
            }
            return expressModelGroups;
        }
    }
}
