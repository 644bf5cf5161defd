/*
 * Provides the nine inbound statuses 0 through 8 in ascending order, as integer entries named by
 * the keys Lang.Enum.InboundStatus.0 to 8. With Optional set, a "none" entry is inserted at index
 * 0 and status 0 moves to index 1. The class has no access modifier, so it is internal to this
 * assembly.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    class InboundStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // The codes run without gaps from 0 to 8, so a status's index in the list equals its
            // code only when Optional is off; with it on, index = code + 1.
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.InboundStatus.0") },
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.InboundStatus.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.InboundStatus.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Enum.InboundStatus.3") },
                new IntEntry() { Value = 4, Name = Language.Get("Lang.Enum.InboundStatus.4") },
                new IntEntry() { Value = 5, Name = Language.Get("Lang.Enum.InboundStatus.5") },
                new IntEntry() { Value = 6, Name = Language.Get("Lang.Enum.InboundStatus.6") },
                new IntEntry() { Value = 7, Name = Language.Get("Lang.Enum.InboundStatus.7") },
                new IntEntry() { Value = 8, Name = Language.Get("Lang.Enum.InboundStatus.8") }
            };
            // The "none" entry has no Value (null), unlike status 0.
            if (this.Optional)
            {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
