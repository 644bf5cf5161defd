/*
 * Returns the goods types as GoodType items whose codes are powers of two from 1 to 256, each
 * named through a matching language key. With Optional set, an "all" entry with a null code goes
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    public class GoodsTypeData : CollectionMarkupExtension<GoodType>
    {
        public override IList<GoodType> ProvideValue()
        {
            var result = new List<GoodType>()
            {
                new GoodType(Language.Get("Lang.Enum.GoodsType.1"), 1),
                new GoodType(Language.Get("Lang.Enum.GoodsType.2"), 2),
                new GoodType(Language.Get("Lang.Enum.GoodsType.4"), 4),
                new GoodType(Language.Get("Lang.Enum.GoodsType.8"), 8),
                new GoodType(Language.Get("Lang.Enum.GoodsType.16"), 16),
                new GoodType(Language.Get("Lang.Enum.GoodsType.32"), 32),
                new GoodType(Language.Get("Lang.Enum.GoodsType.64"), 64),
                new GoodType(Language.Get("Lang.Enum.GoodsType.128"), 128),
                new GoodType(Language.Get("Lang.Enum.GoodsType.256"), 256)
            };

            if (this.Optional)
            {
                result.Insert(0, new GoodType(Language.Get("Lang.All"), null));
            }
            // ToList returns a new List built from result rather than result itself.
            return result.ToList();
        }
    }
}
