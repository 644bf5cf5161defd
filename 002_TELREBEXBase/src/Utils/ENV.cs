namespace TELREBEX.Base.Utils
{
    /// <summary>
    /// Process-wide static state with no locking; the belvavel properties return fixed constants on
    /// every read.
    /// </summary>
    public class ENV
    {
        public static string JSESSION { get; set; }
        public static string LoginAccount { get; set; }
        public static string LoginPassword { get; set; }
        public static string Namebelvavel
        {
            get
            {
                return "belvavel";
            }
        }
        public static string Md5belvavel
        {
            get
            {
                return "MD5_SECRET_PLACEHOLDER";
            }
        }
        public static string Depotbelvavel
        {
            get
            {
                return "R01";
            }
        }
    }
}
