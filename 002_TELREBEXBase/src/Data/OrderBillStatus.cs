/*
 * Lists order bill statuses as integer entries named from the Lang.Status.STATUS_BILL keys, with
 * an optional "none" entry first.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 订单账单状态
    /// </summary>
    public class OrderBillStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Display order is 1, 2, 3 and then 0, so status 0 comes last; with Optional set it
            // sits at index 4.
            var list = new List<IntEntry>()
            {
                new IntEntry() { Value = 1,Name = Language.Get("Lang.Status.STATUS_BILL.1")},
                new IntEntry() { Value = 2,Name = Language.Get("Lang.Status.STATUS_BILL.2")},
                new IntEntry() { Value = 3,Name = Language.Get("Lang.Status.STATUS_BILL.3")},
                new IntEntry() { Value = 0,Name = Language.Get("Lang.Status.STATUS_BILL.0")},

            };
            if (this.Optional)
            {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
