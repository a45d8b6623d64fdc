using System;
using Newtonsoft.Json;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化助手类
    /// </summary>
    public class LocalizationHelper
    {
        /// <summary>
        /// 获取本地化管理器
        /// </summary>
        public static LocalizationManager LocalizationManager
        {
            get { return Globalization.LocalizationManager.Instance; }
        }

        /// <summary>
        /// 初始化本地化助手类
        /// </summary>
        /// <param name="loc">本地化字符串提供程序</param>
        public LocalizationHelper(LocalizationProvider loc)
        {
            localizationProvider = loc;
        }

        /// <summary>
        /// 根据类型创建本地化助手
        /// </summary>
        /// <param name="type">指定 Localization 的类型</param>
        /// <returns></returns>
        public static LocalizationHelper For(Type type)
        {
            return new LocalizationHelper(new LocalizationProvider(LocalizationManager, type));
        }

        /// <summary>
        /// 根据类型创建本地化助手
        /// </summary>
        /// <typeparam name="T">指定 Localization 的类型</typeparam>
        /// <returns></returns>
        public static LocalizationHelper For<T>()
        {
            return new LocalizationHelper(new LocalizationProvider(LocalizationManager, typeof(T)));
        }

        /// <summary>
        /// 本地字符串提供程序
        /// </summary>
        [JsonIgnore]
        private LocalizationProvider localizationProvider;

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="key">文本的 key</param>
        /// <returns></returns>
        [Obsolete("推荐使用第一个参数为 IContext 的重载版本")]
        public string L(string key)
        {
            return localizationProvider.Localize(key);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="key">文本的 key</param>
        /// <param name="args">文本的参数</param>
        /// <returns></returns>
        [Obsolete("推荐使用第一个参数为 IContext 的重载版本")]
        public string L(string key, params object[] args)
        {
            return localizationProvider.Localize(key, args);
        }

        /// <summary>
        /// 根据上下文切换本地化文本
        /// </summary>
        /// <param name="context">web 主体</param>
        /// <param name="key">文本的 key</param>
        /// <returns>本地化文本</returns>
        public string L(IContext context, string key)
        {
            return localizationProvider.Localize(context, key);
        }

        /// <summary>
        /// 根据上下文切换本地化文本
        /// </summary>
        /// <param name="context">web 主体</param>
        /// <param name="key">文本的 key</param>
        /// <param name="args">文本的参数</param>
        /// <returns>本地化文本</returns>
        public string L(IContext context, string key, params object[] args)
        {
            return localizationProvider.Localize(context, key, args);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="key">文本的 key</param>
        /// <returns></returns>
        public string L(System.Globalization.CultureInfo culture, string key)
        {
            return localizationProvider.Localize(culture, key);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="key">文本的 key</param>
        /// <returns></returns>
        public string L(Culture culture, string key)
        {
            return localizationProvider.Localize(culture, key);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="culture">本地化文化</param>
        /// <param name="key">文本的 key</param>
        /// <param name="args">文本的参数</param>
        /// <returns>本地化文本</returns>
        public string L(System.Globalization.CultureInfo culture, string key, params object[] args)
        {
            return localizationProvider.Localize(culture, key, args);
        }

        /// <summary>
        /// 本地化文本
        /// </summary>
        /// <param name="culture">本地化文化</param>
        /// <param name="key">文本的 key</param>
        /// <param name="args">文本的参数</param>
        /// <returns>本地化文本</returns>
        public string L(Culture culture, string key, params object[] args)
        {
            return localizationProvider.Localize(culture, key, args);
        }
    }
}
