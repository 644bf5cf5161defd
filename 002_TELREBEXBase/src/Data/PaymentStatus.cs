/*
 * Lists three payment statuses as string entries whose values are the texts -1, 0 and 1, with an
 * optional empty choice first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class PaymentStatus : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The values are strings, not numbers. Matching goes by text, so an int 0 is not equal
            // to the "0" entry when the two are compared as objects.
            var enums = new[]
            {
                new StringEntry {Value = "-1",Name =Language.Get("Lang.Status.PaymentStatus.-1")},
                new StringEntry {Value = "0", Name = Language.Get("Lang.Status.PaymentStatus.0")},
                new StringEntry {Value = "1",Name =Language.Get("Lang.Status.PaymentStatus.1")},
            }.ToList();
            if (Optional)
            {
                enums.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
