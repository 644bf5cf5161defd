/*
 * Lists input types 1, 2, 3, 5, 6 and 7, with names from the matching Lang.Type.InputType keys,
 * optionally after a "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class InputType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Code 4 is not listed, so positions and codes diverge after 3; with Optional off,
            // code 5 sits at index 3 and code 7 at index 5.
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Type.InputType.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Type.InputType.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Type.InputType.3") },
                new IntEntry() { Value = 5, Name = Language.Get("Lang.Type.InputType.5") },
                new IntEntry() { Value = 6, Name = Language.Get("Lang.Type.InputType.6") },
                new IntEntry() { Value = 7, Name = Language.Get("Lang.Type.InputType.7") },

            };
            if (this.Optional)
            {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
