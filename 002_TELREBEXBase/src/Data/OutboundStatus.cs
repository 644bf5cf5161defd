/*
 * Lists the thirteen outbound statuses as localized integer entries, each named by a
 * Lang.Enum.OutboundStatus key ending in its value. A new list is returned on every call, with an
 * optional empty choice first.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OutboundStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // The values are sparse: 1 to 4, then 20 to 22, 30, 43, 45, and 50, 60 and 70. Any
            // other value has no entry. Most of these numbers also appear in OrderStatus, but the
            // names here come from a separate set of keys, so the same number can be shown with
            // different text.
            var enums = new[]
            {
                new IntEntry { Value = 1, Name = Language.Get("Lang.Enum.OutboundStatus.1")},
                new IntEntry { Value = 2, Name = Language.Get("Lang.Enum.OutboundStatus.2")},
                new IntEntry { Value = 3, Name = Language.Get("Lang.Enum.OutboundStatus.3")},
                new IntEntry { Value = 4, Name = Language.Get("Lang.Enum.OutboundStatus.4")},
                new IntEntry { Value = 20, Name = Language.Get("Lang.Enum.OutboundStatus.20")},
                new IntEntry { Value = 21, Name = Language.Get("Lang.Enum.OutboundStatus.21")},
                new IntEntry { Value = 22, Name = Language.Get("Lang.Enum.OutboundStatus.22")},
                new IntEntry { Value = 30, Name = Language.Get("Lang.Enum.OutboundStatus.30")},
                new IntEntry { Value = 43, Name = Language.Get("Lang.Enum.OutboundStatus.43")},
                new IntEntry { Value = 45, Name = Language.Get("Lang.Enum.OutboundStatus.45")},
                new IntEntry { Value = 50, Name = Language.Get("Lang.Enum.OutboundStatus.50")},
                new IntEntry { Value = 60, Name = Language.Get("Lang.Enum.OutboundStatus.60")},
                new IntEntry { Value = 70, Name = Language.Get("Lang.Enum.OutboundStatus.70")},
            }.ToList();
            // The empty choice is put at index 0 with only a Name, which shifts all thirteen real
            // entries down by one.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }

    }
}
