/*
 * Converts a string to camelCase by lowering its leading run of capitals, keeping the last one
 * before a lowercase letter, e.g. "XMLParser" becomes "xmlParser".
 */
using System;
using System.Text;

namespace Rhythm.Code
{
    /// <summary>
    /// 程序代码工具
    /// </summary>
    public class CodeUtility
    {
        /// <summary>
        /// 转换为小驼峰风格(camelCase string)
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ToCamelCase(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            // Strings that do not start with a capital are returned as they are.
            if (!(char.IsUpper(s[0])))
            {
                return s;
            }
            var str = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                var hasNext = (i + 1) < s.Length;
                // From index 1, a capital followed by a non-capital starts the next word, so it
                // and the rest are copied unchanged.
                if ((i > 0) && hasNext && !char.IsUpper(s[i + 1]))
                {
                    str.Append(s.Substring(i));
                    break;
                }
                var c = char.ToLower(s[i], System.Globalization.CultureInfo.InvariantCulture);
                str.Append(c);
            }

            return str.ToString();
        }
    }
}
