/*
 * Lists four problem statuses, values 11, 12, 21 and 22, as localized integer entries, with an
 * optional empty choice first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class ProblemStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // The values come in two pairs, 11 and 12, then 21 and 22. Nothing between them is
            // listed, so a value such as 13 or 20 has no entry.
            var enums = new[]
            {
                new IntEntry { Value = 11, Name = Language.Get("Lang.Status.Problem.11")},
                new IntEntry { Value = 12, Name =Language.Get("Lang.Status.Problem.12")},
                new IntEntry { Value = 21, Name = Language.Get("Lang.Status.Problem.21")},
                new IntEntry { Value = 22, Name = Language.Get("Lang.Status.Problem.22")},
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
