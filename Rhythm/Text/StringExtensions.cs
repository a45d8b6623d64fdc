/*
 * String helpers: slicing to a span or to a new string, HTML entity decoding, and truncation by
 * display width with an ellipsis.
 */
using System;
using System.Text;
using static System.Text.Encoding;

namespace Rhythm.Text
{
    public static class StringExtensions
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> SubstringAsSpan(this string str, int startIndex)
        {
            // Slices without copying the text; a start outside the string throws
            // ArgumentOutOfRangeException.
            return str.AsSpan().Slice(startIndex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> SubstringAsSpan(this string str, int startIndex, int length)
        {
            return str.AsSpan().Slice(startIndex, length);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string AsSpanSubstring(this string str, int startIndex)
        {
            // Unlike SubstringAsSpan, this copies the slice into a new string.
            return str.AsSpan().Slice(startIndex).ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string AsSpanSubstring(this string str, int startIndex, int length)
        {
            return str.AsSpan().Slice(startIndex, length).ToString();
        }

        public static string HtmlDecode(string str)
        {
            if (str == null)
                return null;

            if (str.Length == 0)
                return "";
            // Plain static method, not an extension; null and empty input return at once without
            // calling HttpUtility.
            return System.Web.HttpUtility.HtmlDecode(str);
        }

        /// <summary>
        /// 超过指定字数用...表示
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string WithEllipsisByte(this string str, int length)
        {
            if (str == null)
                return null;

            // Unicode here is UTF-16 little-endian: each char is a low byte at an even index and a
            // high byte at the next odd index. Each char counts 1 through its low byte, plus 1
            // more when its high byte is nonzero, so a char below U+0100 counts 1 and others count
            // 2.
            byte[] bytes = Unicode.GetBytes(str);

            int c = 0;
            int j = 0;
            for (; j < bytes.GetLength(0) && c < length; j++)
            {
                if (j % 2 == 0)
                {
                    c++;
                }
                else
                {
                    if (bytes[j] > 0)
                        c++;
                }
            }
            // An odd j means the loop stopped between a char's two bytes. A wide char there would
            // exceed the limit, so it is dropped; a narrow one is kept whole. Example: "ab中" with
            // length 3 stops at j=5, bytes[5] is 0x4E, so j becomes 4 and the result is "ab...".
            if (j % 2 == 1)
            {
                if (bytes[j] > 0)
                    j--;
                else
                    j++;
            }

            // The ellipsis is added only when bytes were cut off.
            if (j < bytes.Length)
            {
                return Unicode.GetString(bytes, 0, j) + "...";
            }

            return Unicode.GetString(bytes, 0, j);

        }

    }
}
