/*
 * GetDisplayName asks an IFormattable value to format itself with the "DisplayName" format string
 * and no provider, so the type's own ToString decides the text.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// 通用格式化工具
    /// </summary>
    public static class Formats
    {
        public const string DisplayName = "DisplayName";

        public const string EventTitle = "EventTitle";

        public static string GetDisplayName<T>(T obj) where T : IFormattable
        {
            return obj.ToString(DisplayName, null);
        }
    }
}
