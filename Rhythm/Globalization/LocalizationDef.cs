using System;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化定义模板
    /// </summary>
    public class LocalizationDef
    {

        /// <summary>
        /// 获取或设置 ArgTypes
        /// </summary>
        public Type[] ArgTypes { get; set; }
        /// <summary>
        /// 表示该定义是否是静态的，意味着 handle无参数情况下返回的字符串是固定的
        /// </summary>
        public bool IsStatic { get; set; }

    }
}
