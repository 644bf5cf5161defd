/*
 * Provides the full set of order statuses as localized integer entries, together with a BAGGING
 * constant equal to one of the listed values. Each call rebuilds the list and looks up every name
 * with a Lang.Status.Order key ending in the status value. An empty choice can then be put in
 * front. The list order is the display order: statuses 10 through 80 come first in rising order,
 * then the codes 29 through 99. Any consumer that needs numeric order has to sort the list itself.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderStatus : CollectionMarkupExtension<IntEntry>
    {
        /// <summary>
        /// Status sent with the bagging track. Bagging is a warehouse step like INVENTORY, WEIGHING
        /// and CHECK_IN (Data.Action), whose tracks all carry 12, so it is 12 too.
        /// </summary>
        public const int BAGGING = 12;

        /// <summary>
        /// Returns 40 entries, or 41 when Optional is set. A value missing from the table, such as
        /// 25, has no entry, so no name can be looked up for it here.
        /// </summary>
        public override IList<IntEntry> ProvideValue()
        {
            // The entry with Value = 12 is the same number as BAGGING, so changing the constant or
            // this entry alone breaks the match between them. New statuses fit into either of the
            // two runs, depending on where they should appear in the display, not on their number.
            var enums = new[]
            {
                new IntEntry { Value = 10, Name = Language.Get("Lang.Status.Order.10")},
                new IntEntry { Value = 11, Name = Language.Get("Lang.Status.Order.11")},
                new IntEntry { Value = 12, Name = Language.Get("Lang.Status.Order.12")},
                new IntEntry { Value = 20, Name = Language.Get("Lang.Status.Order.20")},
                new IntEntry { Value = 21, Name = Language.Get("Lang.Status.Order.21")},
                new IntEntry { Value = 22, Name = Language.Get("Lang.Status.Order.22")},
                new IntEntry { Value = 23, Name = Language.Get("Lang.Status.Order.23")},
                new IntEntry { Value = 24, Name = Language.Get("Lang.Status.Order.24")},
                new IntEntry { Value = 30, Name = Language.Get("Lang.Status.Order.30")},
                new IntEntry { Value = 33, Name = Language.Get("Lang.Status.Order.33")},
                new IntEntry { Value = 40, Name = Language.Get("Lang.Status.Order.40")},
                new IntEntry { Value = 45, Name = Language.Get("Lang.Status.Order.45")},
                new IntEntry { Value = 50, Name = Language.Get("Lang.Status.Order.50")},
                new IntEntry { Value = 55, Name = Language.Get("Lang.Status.Order.55")},
                new IntEntry { Value = 60, Name = Language.Get("Lang.Status.Order.60")},
                new IntEntry { Value = 70, Name = Language.Get("Lang.Status.Order.70")},
                new IntEntry { Value = 80, Name = Language.Get("Lang.Status.Order.80")},
                new IntEntry { Value = 29, Name = Language.Get("Lang.Status.Order.29")},
                new IntEntry { Value = 31, Name = Language.Get("Lang.Status.Order.31")},
                new IntEntry { Value = 32, Name = Language.Get("Lang.Status.Order.32")},
                new IntEntry { Value = 39, Name = Language.Get("Lang.Status.Order.39")},
                new IntEntry { Value = 41, Name = Language.Get("Lang.Status.Order.41")},
                new IntEntry { Value = 42, Name = Language.Get("Lang.Status.Order.42")},
                new IntEntry { Value = 43, Name = Language.Get("Lang.Status.Order.43")},
                new IntEntry { Value = 44, Name = Language.Get("Lang.Status.Order.44")},
                new IntEntry { Value = 49, Name = Language.Get("Lang.Status.Order.49")},
                new IntEntry { Value = 61, Name = Language.Get("Lang.Status.Order.61")},
                new IntEntry { Value = 62, Name = Language.Get("Lang.Status.Order.62")},
                new IntEntry { Value = 63, Name = Language.Get("Lang.Status.Order.63")},
                new IntEntry { Value = 69, Name = Language.Get("Lang.Status.Order.69")},
                new IntEntry { Value = 71, Name = Language.Get("Lang.Status.Order.71")},
                new IntEntry { Value = 72, Name = Language.Get("Lang.Status.Order.72")},
                new IntEntry { Value = 73, Name = Language.Get("Lang.Status.Order.73")},
                new IntEntry { Value = 74, Name = Language.Get("Lang.Status.Order.74")},
                new IntEntry { Value = 79, Name = Language.Get("Lang.Status.Order.79")},
                new IntEntry { Value = 91, Name = Language.Get("Lang.Status.Order.91")},
                new IntEntry { Value = 92, Name = Language.Get("Lang.Status.Order.92")},
                new IntEntry { Value = 93, Name = Language.Get("Lang.Status.Order.93")},
                new IntEntry { Value = 98, Name = Language.Get("Lang.Status.Order.98")},
                new IntEntry { Value = 99, Name = Language.Get("Lang.Status.Order.99")}
            }.ToList();
            // The placeholder is inserted after the list is built and sets only a Name. With
            // Optional, status 10 therefore moves from index 0 to index 1.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
