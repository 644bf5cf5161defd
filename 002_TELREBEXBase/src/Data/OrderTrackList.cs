/*
 * Turns the order-track table from DataProvider.LoadOrderTrack into code and name string entries,
 * one per row, in table order, with an optional empty choice first.
 */
using Common;
using Common.Models;
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderTrackList : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var dt = DataProvider.LoadOrderTrack();
            // The array is sized from the row count. An empty table gives an empty list, or only
            // the placeholder when Optional is set.
            var entries = new StringEntry[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // CODE becomes the Value and NAME the display Name. Both columns must exist in the
                // table, or the DataRow indexer throws.
                entries[i] = new StringEntry
                {
                    Value = dt.Rows[i]["CODE"].Convert<string>(),
                    Name = dt.Rows[i]["NAME"].Convert<string>()
                };
            }
            var list = entries.ToList();
            if (Optional)
            {
                list.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
