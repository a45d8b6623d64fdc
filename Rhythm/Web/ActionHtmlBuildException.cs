using System;

namespace Rhythm.Web
{
    /// <summary>
    /// Action生成html异常。
    /// </summary>
    public class ActionHtmlBuildException : Exception
    {
        /// <summary>
        /// 初始化Action生成html异常的新实例。
        /// </summary>
        public ActionHtmlBuildException() : base() { }

        /// <summary>
        /// 用指定的错误信息初始化Action生成html异常的新实例。
        /// </summary>
        /// <param name="message">解释异常原因的错误信息。</param>
        public ActionHtmlBuildException(string message) : base(message) { }

        /// <summary>
        /// 用指定的错误信息和对导致当前异常的内部异常的引用来初始化Action生成html异常的新实例。 
        /// </summary>
        /// <param name="message">解释异常原因的错误信息。</param>
        /// <param name="innerException">导致当前异常的异常；如果未指定内部异常，则是一个 null 引用（在 Visual Basic 中为 Nothing）。</param>
        public ActionHtmlBuildException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
