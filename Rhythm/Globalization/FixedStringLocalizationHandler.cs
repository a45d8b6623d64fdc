namespace Rhythm.Globalization
{
    /// <summary>
    /// 静态文本的本地化处理器
    /// </summary>
    public class FixedStringLocalizationHandler : ILocalizationHandler
    {
        private string key;
        private string str;
        /// <summary>
        /// 初始化 FixedStringLocalizationHandler
        /// </summary>
        /// <param name="key">字符串的key</param>
        /// <param name="str">文本的内容</param>
        public FixedStringLocalizationHandler(string key, string str)
        {
            this.key = key;
            this.str = str;
        }

        /// <summary>
        /// 初始化处理器
        /// </summary>
        /// <param name="key">文本的 key</param>
        public void Initialize(string key)
        {

        }

        /// <summary>
        /// 无参数处理本地化文本
        /// </summary>
        /// <returns>本地化后的文本</returns>
        public string Handle()
        {
            return this.str;
        }

        /// <summary>
        /// 有参数处理本地化文本
        /// </summary>
        /// <param name="args">参数列表</param>
        /// <returns>本地化后的文本</returns>
        public string Handle(params object[] args)
        {
            if (this.str == null)
            {
                return null;
            }
            // Throws FormatException if the text has placeholders beyond args, e.g. "{1}" with one
            // argument.
            return string.Format(str, args);
        }
    }
}
