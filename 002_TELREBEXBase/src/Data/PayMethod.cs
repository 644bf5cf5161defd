/*
 * Lists the five pay-method choices, values 1, 2, 3, 8 and 9, as localized integer entries.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 交接方式
    /// </summary>
    public class PayMethod : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // The gap between 3 and 8 exists only in the values; the list itself has five
            // consecutive positions. Code must therefore match by Value, not by index. With
            // Optional, index 0 is the placeholder and every real entry moves down one place.
            var enums = new[]
            {
                new IntEntry { Value = 1, Name = Language.Get("Lang.Enum.PayMethod.1")},
                new IntEntry { Value = 2, Name = Language.Get("Lang.Enum.PayMethod.2")},
                new IntEntry { Value = 3, Name = Language.Get("Lang.Enum.PayMethod.3")},
                new IntEntry { Value = 8, Name = Language.Get("Lang.Enum.PayMethod.8")},
                new IntEntry { Value = 9, Name = Language.Get("Lang.Enum.PayMethod.9")}
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }

    }
}
