/*
 * Lists four price types as localized integer entries, with an optional empty choice first.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class PriceType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // The entries are in display order 0, 1, 3, 2, not numeric order, so value 3 appears
            // third and value 2 last. A new type goes wherever it should be displayed.
            var enums = new[]
            {
                new IntEntry {Value = 0,Name = Language.Get("Lang.Enum.PriceType.0")},
                new IntEntry {Value = 1,Name = Language.Get("Lang.Enum.PriceType.1")},
                new IntEntry {Value = 3,Name = Language.Get("Lang.Enum.PriceType.3")},
                new IntEntry {Value = 2,Name = Language.Get("Lang.Enum.PriceType.2")}
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
