/*
 * Provides the three pickup statuses, values 0 to 2, as localized integer entries, with an
 * optional empty choice first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class PickUpStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var enums = new[]
            {
                new IntEntry {Value = 0,Name = Language.Get("Lang.Status.Pickup.0")},
                new IntEntry {Value = 1,Name = Language.Get("Lang.Status.Pickup.1")},
                new IntEntry {Value = 2,Name = Language.Get("Lang.Status.Pickup.2")}
            }.ToList();
            // 0 is a real status here. The placeholder sets only Name and leaves Value at
            // IntEntry's default.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
