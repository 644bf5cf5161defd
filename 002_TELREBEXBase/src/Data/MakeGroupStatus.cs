/*
 * Provides make-group statuses 1, 2 and 3 as integer entries, with names from the matching
 * Lang.Enum.MakeGroupStatus keys, optionally preceded by a "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class MakeGroupStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.MakeGroupStatus.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.MakeGroupStatus.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Enum.MakeGroupStatus.3") }
            };
            if (this.Optional)
            {
                // The placeholder carries no Value, so codes 1 to 3 stay distinct from the
                // no-choice entry.
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
