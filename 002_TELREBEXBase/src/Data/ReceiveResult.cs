/*
 * Lists the two site-forwarding receive results, values 1 and 2, as localized integer entries.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class ReceiveResult : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Neither value is 0, and the placeholder below sets only its Name, leaving Value at
            // IntEntry's default.
            var enums = new[]
            {
                new IntEntry {Value = 1,Name = Language.Get("Lang.Status.SiteForwarding.ReceiveResult.1")},
                new IntEntry {Value = 2,Name = Language.Get("Lang.Status.SiteForwarding.ReceiveResult.2")},
            }.ToList();
            // With Optional, the list grows to three items and result 1 moves to index 1.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
