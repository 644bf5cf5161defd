/*
 * Supplies a fixed list of refund and indemnity categories. Each entry pairs a stored Chinese
 * value string with a display name that Language.Get looks up each time the list is built. When
 * Optional is set, a "none" entry with no Value goes first, so callers can tell it apart from a
 * real category.
 */
using System.Collections.Generic;
using Common;
using Common.Models;

namespace TELREBEX.Base.Data
{
    public class CompesationType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Only Name is localized and Value keeps its stored form, so switching language
            // changes what users see but not what is saved or matched.
            var list = new List<StringEntry>()
            {
                                new StringEntry() {Value = "退款-其他", Name = Language.Get("Lang.Enum.Compesation.Other")},
                new StringEntry() {Value = "退款-主营", Name = Language.Get("Lang.Enum.Compesation.Main")},
                new StringEntry() {Value = "退款-非主营", Name = Language.Get("Lang.Enum.Compesation.NonMain")},
                new StringEntry() {Value = "赔款-丢件", Name = Language.Get("Lang.Enum.Indemnity.Lost")},
                new StringEntry() {Value = "赔款-破损", Name = Language.Get("Lang.Enum.Indemnity.Damaged")},
                new StringEntry() {Value = "赔款-延误", Name = Language.Get("Lang.Enum.Indemnity.Delay")},
                new StringEntry() {Value = "赔款-退运", Name = Language.Get("Lang.Enum.Indemnity.ReturnShipping")},
                new StringEntry() {Value = "赔款-其他", Name = Language.Get("Lang.Enum.Indemnity.Other")},
                new StringEntry() {Value = "赔款-仓库操作失误", Name = Language.Get("Lang.Enum.Indemnity.WarehouseOperationError")},
                new StringEntry() {Value = "赔款-1103", Name = Language.Get("Lang.Enum.Indemnity.1103")},
                           	};
            if (this.Optional)
            {
                list.Insert(0, new StringEntry() {Name = Language.Get("Lang.None")});
            }
            return list;
        }
    }
}
