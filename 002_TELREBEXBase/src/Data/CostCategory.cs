/*
 * Provides two cost categories whose Value is the language key itself, so the stored value does
 * not depend on language while Name holds the current translation.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class CostCategory : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "Lang.Enum.CostCategory.0", Name = Language.Get("Lang.Enum.CostCategory.0") },
                new StringEntry() { Value = "Lang.Enum.CostCategory.1", Name = Language.Get("Lang.Enum.CostCategory.1") },
            };
           
            // Optional is not checked here, so no "none" entry is ever added.
            return list;
        }
    }
}
