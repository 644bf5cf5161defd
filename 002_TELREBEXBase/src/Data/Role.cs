using Common;
using System.Data;

namespace TELREBEX.Base.Data
{
    /// <summary>
    /// The active roles (DataProvider.LoadRole), with their IsSelected column.
    /// </summary>
    public class Role : DataTableMarkupExtension
    {
        public override DataTable ProvideValue()
        {
            return DataProvider.LoadRole();
        }
    }
}
