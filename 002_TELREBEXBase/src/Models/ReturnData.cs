/*
 * A plain result holder with code, value and message strings and no change notification.
 */
namespace TELREBEX.Base.Models
{
    public class ReturnData
    {
        public string Code
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }
    }
}
