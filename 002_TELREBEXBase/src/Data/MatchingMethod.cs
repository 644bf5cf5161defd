/*
 * Offers three matching methods (waybill number, transport number and reference number), stored as
 * the string codes "0", "1" and "2" with localized names, plus an optional "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class MatchingMethod : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The values are strings rather than integers, so any comparison must use "0", "1" and
            // "2".
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "0", Name = Language.Get("Lang.WaybillNumber") },
                new StringEntry() { Value = "1", Name = Language.Get("Lang.TransportNumber") },
                new StringEntry() { Value = "2", Name = Language.Get("Lang.ReferenceNo") }
            };
            if (this.Optional)
            {
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
