/*
 * Offers the two cooperation states as integer entries with localized names, and Optional adds a
 * leading "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class CooperationState : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Order here is display order, so 1 appears before 0 even though it is the larger
            // value.
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.CooperationState.1") },
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.CooperationState.0") },
            };
            if (this.Optional)
            {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
