/*
 * Provides order collection statuses 1 and 2, with names from the matching
 * Lang.Status.OrderCollection keys, optionally preceded by a "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class OrderCollectionStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Status.OrderCollection.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Status.OrderCollection.2") },
            };
            if (this.Optional)
            {
                // With Optional set, the list has three entries, and status 1 moves from index 0
                // to index 1.
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
