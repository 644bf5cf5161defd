/*
 * Lists the four order-return statuses, values 0 to 3, as localized integer entries, with an
 * optional empty choice first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderReturnStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Value 0 is a real status here, not an empty choice, and the Optional placeholder
            // below sets only its Name.
            var enums = new[]
            {
                new IntEntry {Value = 0,Name = Language.Get("Lang.Status.OrderReturn.0")},
                new IntEntry {Value = 1,Name = Language.Get("Lang.Status.OrderReturn.1")},
                new IntEntry {Value = 2,Name = Language.Get("Lang.Status.OrderReturn.2")},
                new IntEntry {Value = 3,Name = Language.Get("Lang.Status.OrderReturn.3")}
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
