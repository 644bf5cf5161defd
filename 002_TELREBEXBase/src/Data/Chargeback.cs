/*
 * Builds the choice list for a two-option selection: an entry with Value 1, then one with Value 0,
 * each named from a Lang.Enum.AutoPay key; with Optional set, an extra "none" entry goes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Controllers.Models;

namespace TELREBEX.Base.Data
{

    public class Chargeback : CollectionMarkupExtension<IntEntry>
    {

        public override IList<IntEntry> ProvideValue()
        {
            IList<IntEntry> list = new IntEntry[]
            {
                new IntEntry { Value = 1, Name = Language.Get("Lang.Enum.AutoPay.1") },
                new IntEntry { Value = 0, Name = Language.Get("Lang.Enum.AutoPay.0") },
            }.ToList();

            if (this.Optional)
            {
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
