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

        /// <summary>
        /// Extension form of Format: "{0} of {1}".FormatWith(1, 2) gives "1 of 2".
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return Format(format, args);
        }

        /// <summary>
        /// Cuts the string to its first length characters and marks the cut with "...", which
        /// comes on top of length; a string not longer than length, or null, is returned as is.
        /// </summary>
        public static string WithEllipsis(this string str, int length)
        {
            if (str == null || str.Length <= length)
            {
                return str;
            }
            return str.Substring(0, length) + "...";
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
