namespace Rhythm.Globalization
{
    /// <summary>
    /// Localization 的 扩展方法
    /// </summary>
    public static class LocalizationExtensions
    {
        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="loc">本地化</param>
        /// <param name="key">文本的 key</param>
        /// <returns>本地化后的文本</returns>
        public static string L(this Localization loc, string key)
        {
            return loc.Localize(key);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="loc">本地化</param>
        /// <param name="key">文本的 key</param>
        /// <param name="args">文本的参数</param>
        /// <returns>本地化后的文本</returns>
        public static string L(this Localization loc, string key, params object[] args)
        {
            return loc.Localize(key, args);
        }

        /// <summary>
        /// 本地化字符串
        /// </summary>
        /// <param name="loc">本地化字符串提供程序的对象，可以是 LocalizationProvider 及其子类</param>
        /// <param name="key">字符串的 key</param>
        /// <typeparam name="T">本地化字符串提供程序的类型</typeparam>
        /// <returns>本地化后的字符串</returns>
        public static string L<T>(this T loc, string key)
            where T : ILocalizationProvider
        {
            return loc.Localize(key);
        }

        /// <summary>
        /// 本地化字符串
        /// </summary>
        /// <param name="loc">本地化字符串提供程序的对象，可以是 LocalizationProvider 及其子类</param>
        /// <param name="key">字符串的 key</param>
        /// <param name="args">字符串的参数</param>
        /// <typeparam name="T">本地化字符串提供程序的类型</typeparam>
        /// <returns>本地化后的字符串</returns>
        public static string L<T>(this T loc, string key, params object[] args)
            where T : ILocalizationProvider
        {
            return loc.Localize(key, args);
        }

        /// <summary>
        /// 本地化字符串
        /// </summary>
        /// <param name="loc">本地化字符串提供程序的对象</param>
        /// <param name="key">字符串的 key</param>
        /// <returns>本地化后的字符串</returns>
        public static string L(this ILocalizationProvider loc, string key)
        {
            return loc.Localize(key);
        }

        /// <summary>
        /// 本地化字符串
        /// </summary>
        /// <param name="loc">本地化字符串提供程序的对象</param>
        /// <param name="key">字符串的 key</param>
        /// <param name="args">字符串的参数</param>
        /// <returns>本地化后的字符串</returns>
        public static string L(this ILocalizationProvider loc, string key, params object[] args)
        {
            return loc.Localize(key, args);
        }

    }


}
