/*
 * Lists three date kinds keyed by stored Chinese values with localized names, with an optional
 * "none" entry in front. It parallels DateType, but its second value string and third name key are
 * different.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class DetaType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "业务日期", Name =  Language.Get("Lang.BusinessDate") },
                new StringEntry() { Value = "出库日期", Name =  Language.Get("Lang.EntryAndExitDate") },
                new StringEntry() { Value = "签收日期", Name =  Language.Get("Lang.SignDate") }

            };
            if (this.Optional)
            {
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
