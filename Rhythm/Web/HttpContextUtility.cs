using Microsoft.AspNetCore.Http;

namespace Rhythm.Web
{
    /// <summary>
    /// HttpContext 操作类
    /// </summary>
    public class HttpContextUtility
    {
        /// <summary>
        /// 获取或设置  当前 HttpContext
        /// </summary>
        public static HttpContext Current { get; set; }
    }
    /// <summary>
    /// 实例化 HttpApplication
    /// </summary>
    public class HttpApplication
    {

    }
}
