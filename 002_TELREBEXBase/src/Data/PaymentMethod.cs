/*
 * Returns the two payment methods, values 0 and 1, as localized entries.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class PaymentMethod : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // There is no Optional check, so this list never has an empty choice and 0 is always a
            // real method.
            return new[]
            {
                new IntEntry { Value = 0, Name = Language.Get("Lang.Enum.PaymentMethod.0")},
                new IntEntry { Value = 1, Name = Language.Get("Lang.Enum.PaymentMethod.1")},
            }.ToList();
        }
    }
}
