/*
 * Returns two integer entries, 1 then 0, with localized names; Optional is never checked, so no
 * "none" entry appears.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class IsCanShip : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {            
            return new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.IsCanShip.1") },
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.IsCanShip.0") }
            };           
        }
    }
}
