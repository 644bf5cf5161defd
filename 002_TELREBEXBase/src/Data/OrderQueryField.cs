/*
 * Builds the nine order query-field choices, values 1 to 9, each named from a
 * Lang.Enum.OrderQueryField key that ends in its value, and returns a new list on every call.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderQueryField : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Each Value matches the suffix of its resource key, so a tenth field would need Value
            // 10 together with a Lang.Enum.OrderQueryField.10 key to keep this pattern.
            var enums = new[]
            {

                new IntEntry {Value = 1, Name =Language.Get("Lang.Enum.OrderQueryField.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OrderQueryField.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.OrderQueryField.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.OrderQueryField.4")},
                new IntEntry {Value = 5, Name = Language.Get("Lang.Enum.OrderQueryField.5")},
                new IntEntry {Value = 6, Name = Language.Get("Lang.Enum.OrderQueryField.6")},
                new IntEntry {Value = 7, Name = Language.Get("Lang.Enum.OrderQueryField.7")},
                new IntEntry {Value = 8, Name = Language.Get("Lang.Enum.OrderQueryField.8")},
                new IntEntry {Value = 9, Name = Language.Get("Lang.Enum.OrderQueryField.9")},
            }.ToList();
            // Unlike most of these lists, the empty choice here sets Value = 0 explicitly, so
            // selecting it yields 0, a value no real field uses.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Value = 0, Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
