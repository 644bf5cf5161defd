using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Common.Utils
{
    /// <summary>
    /// Converts cell, dictionary, JSON and text values to the type the caller asks for.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Null, DBNull, a JSON null and blank text give default(T): null for strings and nullable
        /// types, 0/false/MinValue for plain value types. Text is trimmed and parsed in the
        /// current culture; a value that cannot be parsed throws.
        /// </summary>
        public static T Convert<T>(object value)
        {
            if (value is JValue)
            {
                value = ((JValue)value).Value;
            }
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                {
                    return default(T);
                }
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                if (type == typeof(bool))
                {
                    bool flag;
                    if (bool.TryParse(text, out flag))
                    {
                        return (T)(object)flag;
                    }
                    // "1"/"0" style flags.
                    return (T)(object)(decimal.Parse(text, CultureInfo.CurrentCulture) != 0);
                }
                if (type == typeof(DateTime))
                {
                    return (T)(object)DateTime.Parse(text, CultureInfo.CurrentCulture);
                }
                return (T)System.Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
            if (type.IsEnum)
            {
                return (T)Enum.ToObject(type, value);
            }
            return (T)System.Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Extension form of Converter.Convert&lt;T&gt;(object), e.g. row["ID"].Convert&lt;long?&gt;().
    /// </summary>
    public static class ConvertExtensions
    {
        public static T Convert<T>(this object value)
        {
            return Converter.Convert<T>(value);
        }
    }
}
