/*
 * Provides the two gender codes 0 and 1 with localized names, plus an optional "none" entry. The
 * class has no access modifier, so it is internal and can only be referenced inside this assembly.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    class Gender : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.Gender.0") },
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.Gender.1") },
            };
            if (this.Optional)
            {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
