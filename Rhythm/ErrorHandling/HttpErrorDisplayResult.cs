using Microsoft.AspNetCore.Http;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 表示一个承载错误显示文本的结果对象
    /// </summary>


    public sealed class HttpErrorDisplayResult : IErrorDisplayResult
    {

        private string display;

        /// <summary>
        /// 初始化 HttpErrorDisplayResult 类的新实例。
        /// </summary>

        public HttpErrorDisplayResult(string str)
        {

            this.display = str;
        }

        /// <summary>
        /// 获取或设置 http 请求的返回值的 MIME.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 获取或设置 http 请求的返回值的 HTTP 状态码.
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// This method does nothing, so the status code and content type set on this object are
        /// never applied by it; only ToString exposes the text.
        /// </summary>
        public void ExecuteResult(ErrorDisplayContext context)
        {
        }

       
        /// <summary>
        /// Returns the text passed to the constructor unchanged, which may be null.
        /// </summary>
        public override string ToString()
        {
            return display;
        }

       
    }
}
