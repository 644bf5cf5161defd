/*
 * Provides the ten problem types, values 10 to 100 in steps of ten, as localized integer entries,
 * with an optional empty choice first.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class ProblemType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Each name key ends in the value, so Lang.Type.Problem.100 names value 100. A type at
            // 110 would need both a new entry here and a matching key. Because of the steps of
            // ten, a value such as 15 has no entry.
            var enums = new[]
            {
                new IntEntry {Value = 10, Name = Language.Get("Lang.Type.Problem.10")},
                new IntEntry {Value = 20, Name = Language.Get("Lang.Type.Problem.20")},
                new IntEntry {Value = 30, Name = Language.Get("Lang.Type.Problem.30")},
                new IntEntry {Value = 40, Name = Language.Get("Lang.Type.Problem.40")},
                new IntEntry {Value = 50, Name = Language.Get("Lang.Type.Problem.50")},
                new IntEntry {Value = 60, Name = Language.Get("Lang.Type.Problem.60")},
                new IntEntry {Value = 70, Name = Language.Get("Lang.Type.Problem.70")},
                new IntEntry {Value = 80, Name = Language.Get("Lang.Type.Problem.80")},
                new IntEntry {Value = 90, Name = Language.Get("Lang.Type.Problem.90")},
                new IntEntry {Value = 100, Name = Language.Get("Lang.Type.Problem.100")}
            }.ToList();
            // The placeholder is inserted after the list is built. With Optional, the type with
            // value 10 moves to index 1 and the list holds eleven items.
            if (Optional)
            {
                enums.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
