using System.Collections.Generic;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化信息
    /// </summary>
    public class LocalizationInfo
    {
        /// <summary>
        /// 配置
        /// </summary>
        public Dictionary<string, object> Options { get; set; }
        /// <summary>
        /// 字符串映射表
        /// </summary>
        public Dictionary<string, object> Items { get; set; }

        /// <summary>
        /// 字符串映射表，与 Items 相同
        /// </summary>
        public Dictionary<string, object> Texts { get { return Items; } set { Items = value; } }

    }
}
