/*
 * Lists three date kinds with stored Chinese values and localized names, with an optional "none"
 * entry in front; Value is what gets carried onward, and Name is what users see.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 业务日期类型(业务日期、出入日期、签收日期)
    /// </summary>
    public class DateType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "业务日期", Name = Language.Get("Lang.BusinessDate") },
                new StringEntry() { Value = "出入日期", Name = Language.Get("Lang.EntryAndExitDate") },
                new StringEntry() { Value = "签收日期", Name = Language.Get("Lang.SigningDate") },
            };
            if (this.Optional)
            {
                // The "none" entry sets only Name, so its Value stays unset and it can be told
                // apart from the three real date kinds.
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
