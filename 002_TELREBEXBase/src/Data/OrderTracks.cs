/*
 * Returns the order-track table with an extra first row whose NAME is the localized none text.
 */
using Common;
using Common.Utils;
using System.Data;

namespace TELREBEX.Base.Data
{
    public class OrderTracks : DataTableMarkupExtension
    {
        public override DataTable ProvideValue()
        {
            var dt = DataProvider.LoadOrderTrack();

            // This row is added whatever Optional says, and only NAME is set, so CODE and the
            // other columns keep their column defaults.
            var dr = dt.NewRow();
            dr["NAME"] = Language.Get("Lang.None");
            dt.Rows.InsertAt(dr, 0);
            return dt;
        }
    }
}
