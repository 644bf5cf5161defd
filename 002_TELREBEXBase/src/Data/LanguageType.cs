/*
 * Lists the two culture codes zh-cn and en-us as values with localized display names; Optional is
 * ignored, so there is never a "none" entry.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class LanguageType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new List<StringEntry>()
            {
                new StringEntry() { Value = "zh-cn", Name = Language.Get("Lang.Enum.Language.Chinese") },
                new StringEntry() { Value = "en-us", Name = Language.Get("Lang.Enum.Language.English") }
            };
            return list;
        }
    }
}
