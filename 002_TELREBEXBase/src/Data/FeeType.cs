/*
 * Offers the two fee types, STORAGE and WLMS-SEND, storing those codes as Value and showing their
 * localized names, with an optional "none" entry first.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 费用类型(STORAGE-仓储费统计, WLMS-SEND-出库费用统计)
    /// </summary>
    public class FeeType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Each language key ends in the same code as its Value, so a new type needs a matching
            // Lang.Enum.FeeType key as well as an entry here.
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "STORAGE", Name = Language.Get("Lang.Enum.FeeType.STORAGE") },
                new StringEntry() { Value = "WLMS-SEND", Name =  Language.Get("Lang.Enum.FeeType.WLMS-SEND") },
            };
            if (this.Optional)
            {
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
