/*
 * Provides invoice types 1 to 3 as integer entries with localized names, optionally preceded by a
 * "none" entry whose Value is unset.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class InvoiceType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.InvoiceType.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.InvoiceType.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Enum.InvoiceType.3") }
            };
            if (this.Optional)
            {
                // Index 0 holds the placeholder only when Optional is set; otherwise it holds
                // invoice type 1.
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
