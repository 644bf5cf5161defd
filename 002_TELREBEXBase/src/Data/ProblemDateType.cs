/*
 * Offers three date kinds as string entries. The Values are fixed Chinese texts, and the Names
 * come from shared date resource keys.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class ProblemDateType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The Value is the fixed text, not the translated Name. Whatever consumes the
            // selection receives the same text in every UI language, while the user sees the
            // translation.
            var enums = new[]
            {
                new StringEntry {Value = "业务日期",Name = Language.Get("Lang.BusinessDate")},
                new StringEntry {Value = "出库日期",Name =Language.Get("Lang.EntryAndExitDate")},
                new StringEntry {Value = "签收日期",Name = Language.Get("Lang.SignDate")},
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
