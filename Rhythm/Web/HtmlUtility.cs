using Rhythm.Reflection;

namespace Rhythm.Web
{
    /// <summary>
    /// Html助手类
    /// </summary>
    public static class HtmlUtility
    {
        /// <summary>
        /// 将字符串中的各特殊字符都替换为标签属性能够接受的文本
        /// </summary>
        /// <param name="str"></param>
        public static string ReplaceToAttribute(string str)
        {
            return ReflectionUtility.ReplaceTypeNameSpecialChar(str);
        }
    }
}
