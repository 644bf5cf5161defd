/*
 * Converts an underscore name to PascalCase using the current culture: ORDER_NUMBER becomes
 * OrderNumber, while ORDERNUMBER becomes Ordernumber.
 */
using System.Globalization;
using System.Windows;

namespace TELREBEX.Base.Utils
{
    public class PropertyUtils
    {
        public static string ToCamelCase(string name)
        {
            if (name.Contains("_"))
            {
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name.Replace("_", " ").ToLower()).Replace(" ", "");
            }
            else
            {
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase( name.ToLower() );
            }
        }
    }
}
