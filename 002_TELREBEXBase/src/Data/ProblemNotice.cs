/*
 * Returns the three notice types in descending order, values 3, 2 and 1, with names from
 * Lang.Type.Notice keys.
 */
using Common;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// 问题件签收状态
    /// </summary>
    public class ProblemNotice : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // There is no Optional check, so the list never has an empty choice and index 0 always
            // holds value 3.
            return new[]
            {
                new IntEntry { Value = 3, Name = Language.Get("Lang.Type.Notice.3")},
                new IntEntry { Value = 2, Name = Language.Get("Lang.Type.Notice.2")},
                new IntEntry { Value = 1, Name = Language.Get("Lang.Type.Notice.1")},
            }.ToList();
        }
    }
}
