/*
 * Offers four label types, ORDER, PICKING, INVOICE and MAIN_ORDER. Each code is stored as Value,
 * names come from matching language keys, and Optional puts a "none" entry first.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class LabelType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Each key is Lang.Enum.Label. followed by the code, so a new type needs both an entry
            // here and a matching key.
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "ORDER", Name = Language.Get("Lang.Enum.Label.ORDER") },
                new StringEntry() { Value = "PICKING", Name = Language.Get("Lang.Enum.Label.PICKING") },
                new StringEntry() { Value = "INVOICE", Name = Language.Get("Lang.Enum.Label.INVOICE") },
                new StringEntry() { Value = "MAIN_ORDER", Name = Language.Get("Lang.Enum.Label.MAIN_ORDER") }
            };
            if (this.Optional)
            {
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
