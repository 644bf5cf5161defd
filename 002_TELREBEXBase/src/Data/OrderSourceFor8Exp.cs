/*
 * Offers two fixed order sources as string entries whose display Name equals their code and is not
 * translated.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class OrderSourceFor8Exp : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var enums = new[]
            {
                new StringEntry { Value = "RUE", Name = "RUE"},
                new StringEntry { Value = "IML", Name = "IML"}
            }.ToList();
            // Only this optional empty choice is localized, and its Value is left unset.
            if (Optional)
            {
                enums.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return enums;
        }
    }
}
