/*
 * Provides order cancel statuses 1 and 2 as integer entries with localized names, optionally
 * preceded by a "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class OrderCancelStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.OrderCancelStatus.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.OrderCancelStatus.2") },
            };
            if (this.Optional)
            {
                // Value stays unset on the placeholder, which keeps it apart from both real
                // statuses.
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
