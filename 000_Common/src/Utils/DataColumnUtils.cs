using System;
using System.Data;

namespace Common.Utils
{
    /// <summary>
    /// Client-side columns to add to a query result or a local table. Each read gives a new
    /// column, because a column can belong to one table only.
    /// </summary>
    public static class DataColumnUtils
    {
        /// <summary>
        /// The grid's tick column "IsSelected". It holds the text "True"/"False" (default "False"):
        /// callers read it with bool.Parse(ToString()) and also with Equals("True").
        /// </summary>
        public static DataColumn IsSelectedDefaultFalse
        {
            get { return new DataColumn("IsSelected", typeof(string)) { DefaultValue = "False" }; }
        }

        /// <summary>
        /// The bill check result code (0 to 4), empty until the check runs.
        /// </summary>
        public static DataColumn CHECK_RESULT
        {
            get { return new DataColumn("CHECK_RESULT", typeof(int)); }
        }

        /// <summary>
        /// A text column with no default.
        /// </summary>
        public static DataColumn Create(string name)
        {
            return new DataColumn(name, typeof(string));
        }

        /// <summary>
        /// A text column whose rows start with the given value (null gives an empty cell).
        /// </summary>
        public static DataColumn Create(string name, object defaultValue)
        {
            return new DataColumn(name, typeof(string)) { DefaultValue = defaultValue ?? DBNull.Value };
        }
    }
}
