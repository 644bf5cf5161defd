namespace Common
{
    public static class ConvertCommon
    {
        /// <summary>
        /// The int value of a number or enum value, e.g. for a dependency property default.
        /// </summary>
        public static int ToInt32(object value)
        {
            return System.Convert.ToInt32(value);
        }
    }
}
