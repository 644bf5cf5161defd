/*
 * Returns a single-entry list whose Value is the string "1" with a localized name; Optional is
 * ignored, so no "none" entry is added.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class CostLableType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "1", Name = Language.Get("Lang.Enum.CostLableType.1") },
            };
            return list;
        }
    }
}
