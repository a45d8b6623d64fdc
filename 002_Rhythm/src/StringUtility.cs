using System;
using System.Globalization;

namespace Rhythm
{
    public static class StringUtility
    {
        public static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static bool EndsWidth(string str, char c)
        {
            return str != null && str.Length > 0 && str[str.Length - 1] == c;
        }

        public static string ToStringInvariant(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToStringInvariant(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToStringInvariant(this string value)
        {
            return value;
        }

        public static string ToStringInvariant(this Enum value)
        {
            return value.ToString();
        }
    }
}
