/*
 * Builds the order-mark choices by loading a table through DataProvider and turning each row's
 * MARK_NAME column into an OrderMarksModel. The rows keep their loaded order, and when Optional is
 * set a localized "none" entry is placed ahead of them.
 */
namespace TELREBEX.Base.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Extensions;
    using Common.Utils.Helpers;
    using Common.Utils.OtherHelpers;
    using Common.Models;
    using Common.Utils.SimpleHelper;
    using TELREBEX.Base.Commands;
    using TELREBEX.Base.Helpers;
    using TELREBEX.Base.Languages;
    using TELREBEX.Base.Models;
    using Language = TELREBEX.Base.Languages.Language;

    /// <summary>
    ///  标记列表
    /// </summary>
    public class OrderMarks : Common.CollectionMarkupExtension<OrderMarksModel>
    {
        /// <inheritdoc />
        public override IList<OrderMarksModel> ProvideValue()
        {
            var dt = DataProvider.LoadOrderMarks();
					
			// The array is sized to the row count so row i fills slot i; an empty table gives an
			// empty list.
			var models = new OrderMarksModel[dt.Rows.Count];
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				models[i] = new OrderMarksModel()
				{
					MarkName = Common.Utils.Converter.Convert<string>(dt.Rows[i]["MARK_NAME"])
				};
            }
			// A List is needed because arrays cannot take the Insert below.
			var list = models.ToList();
			if (Optional)
			{
				// Inserting at index 0 puts the placeholder first, so the loaded marks follow it
				// in table order.
				list.Insert(0, new OrderMarksModel { MarkName = Language.Get("Lang.None") });
			}
			return list;
        }
    }
}
