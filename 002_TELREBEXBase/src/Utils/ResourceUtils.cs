/*
 * Turns a status or enum value into display text by looking up a language key built from a type
 * name and the value.
 */
using TELREBEX.Base.Data;

namespace TELREBEX.Base.Utils
{
    public class ResourceUtils
    {
        public static string Status(string type, object value)
        {
            try
            {
                if (value != null && value != System.DBNull.Value)
                {
                    // For type Order and value 1 the key is Lang.Status.Order.1; the value's
                    // ToString gives the last part.
                    return Language.Get($"Lang.Status.{type}.{value}");
                }
                else
                {
                    // null and DBNull both give null here, since DBNull is not a string.
                    return value as string;
                }
            }
            catch (System.Exception)
            {
                // If the lookup throws, a string value comes back unchanged and any other type
                // gives null.
                return value as string;
            }
        }
        public static string Enum(string type, object value)
        {
            try
            {
                if (value != null && value != System.DBNull.Value)
                {
                    return Language.Get($"Lang.Enum.{type}.{value}");
                }
                else
                {
                    return value as string;
                }
            }
            catch (System.Exception)
            {
                return value as string;
            }
        }
    }
}
