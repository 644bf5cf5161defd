namespace Common.Model
{
    /// <summary>
    /// The paging window that the list pages hand to SqlUtils.ConvertSql: rows up to RowsStart
    /// and above RowsEnd. One window is shared by all pages.
    /// </summary>
    public static class PageArgument
    {
        public static int RowsStart { get; set; }

        public static int RowsEnd { get; set; }
    }
}
