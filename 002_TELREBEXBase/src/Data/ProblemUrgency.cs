/*
 * Returns the same three date entries as ProblemDateType, with identical Values and Names, in a
 * separately built list.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class ProblemUrgency : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The Values are fixed texts that stay the same in every language; only the Names are
            // translated.
            var enums = new[]
            {
                new StringEntry {Value = "业务日期",Name = Language.Get("Lang.BusinessDate")},
                new StringEntry {Value = "出库日期",Name = Language.Get("Lang.EntryAndExitDate")},
                new StringEntry {Value = "签收日期",Name = Language.Get("Lang.SignDate")},
            }.ToList();
            // The empty choice at index 0 has only a Name; its Value stays unset.
            if (Optional)
            {
                enums.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
