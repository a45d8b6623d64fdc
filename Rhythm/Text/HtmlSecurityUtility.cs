/*
 * Turns markup text into plainer text: one way collapses symbol runs into spaces, another strips
 * tags and non-breaking spaces, another deletes entity-like sequences.
 */
using System;
using System.Text.RegularExpressions;

namespace Rhythm.Text
{
    public class HtmlSecurityUtility
    {
        private static readonly Regex htmlTagRegex = new Regex("<[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex regexPathSymbol = new Regex("&.*?;", RegexOptions.Compiled);

        public static string CleanHtml(string html)
        {
            return GetPlainText(html);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static bool IsSymbol(char chr)
        {
            // '<' and '>' are Unicode math symbols rather than punctuation, so they are tested
            // explicitly.
            return char.IsPunctuation(chr) || chr == '<' || chr == '>' || chr == '_';
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static string GetPlainText(string text)
        {
            if (text == null)
                return null;

            // Output is never longer than input, because each character adds at most one, so a
            // buffer of the input length is enough.
            char[] buffer = new char[text.Length];
            int count = 0;
            bool lastWasSymbol = false;
            for (int i = 0; i < text.Length; i++)
            {
                char chr = text[i];
                // Every run of symbols becomes a single space. Example: "a<b>>c" gives "a b c",
                // since the second '>' follows a symbol and is skipped.
                if (IsSymbol(chr))
                {
                    if (lastWasSymbol)
                        continue;

                    lastWasSymbol = true;
                    buffer[count] = ' ';
                }
                else
                {
                    lastWasSymbol = false;
                    buffer[count] = chr;
                }
                count++;
            }

            return new ReadOnlySpan<char>(buffer, 0, count).ToString();
        }

        public static string ClearHtmlTag(string str)
        {
            if (str == null)
                return null;

            if (str.Length == 0)
                return "";

            // "&nbsp;" is removed without leaving a space, and other entities are kept.
            return htmlTagRegex.Replace(str, "").Replace("&nbsp;", "");
        }

        public static string ClearPathSymbol(string text)
        {
            // Removes everything from '&' to the nearest ';', so "a&amp;b" becomes "ab". Null
            // input throws ArgumentNullException.
            return regexPathSymbol.Replace(text, "");
        }
    }
}
