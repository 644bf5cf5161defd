/*
 * Lists group statuses 1 and 2 as integer entries with localized names, and Optional puts a "none"
 * entry first. The class has no access modifier, so it is internal to this assembly.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    class GroupStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.GroupStatus.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.GroupStatus.2") },
            };
            if (this.Optional)
            {
                // No status 0 exists here, and the placeholder leaves Value unset.
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
