/*
 * Supplies the four order edit-field choices, values 1 to 4, as integer entries whose names are
 * looked up through Language.Get each time the list is built.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderEditField : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var enums = new[]
            {

                new IntEntry {Value = 1, Name =Language.Get("Lang.Enum.OrderEditField.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.OrderEditField.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.OrderEditField.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.OrderEditField.4")},
            }.ToList();
            // With Optional set, an empty choice goes in at index 0 with only a Name, so its Value
            // keeps IntEntry's default and every real entry moves down one position.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
