using System.Globalization;
using System.Threading;

namespace Rhythm.Globalization
{
    /// <summary>
    /// Localize 扩展方法
    /// </summary>
    public static class LocalizeExtension
    {
        /// <summary>
        /// Captured once on first use of this class, from whatever thread that is; later changes of
        /// UI culture are not seen.
        /// </summary>
        private static readonly CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// 本地化，该方法暂遗留设计
        /// </summary>
        /// <param name="source">源</param>
        /// <param name="culture">文化</param>
        /// <returns></returns>
        public static string Localize(this string source, CultureInfo culture)
        {
            return source;
        }

        /// <summary>
        /// 本地化，暂遗留设计
        /// </summary>
        /// <param name="source">源</param>
        /// <returns></returns>
        public static string Localize(this string source)
        {
            return source.Localize(currentUICulture);
        }
    }
}
