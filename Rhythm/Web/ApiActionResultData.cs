using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Rhythm.Web
{
    /// <summary>
    /// 表示返回ajax结果。
    /// </summary>
    public class ApiActionResultData : IApiActionResultData
    {
        /// <summary>
        /// 响应状态码。
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// 重定向路径。
        /// </summary>
        public string Redirect { get; set; }

        /// <summary>
        /// 消息。
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 执行操作的状态。
        /// </summary>
        public string OperationStatus { get; set; }


        /// <summary>
        /// 验证后的模型相关信息
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(ModelStateJsonConverter))]
        public ModelStateDictionary ModelState { get; set; }

        //
        // Summary:
        //     Gets or sets the value that is the result of executing the action.
        //
        // Returns:
        //     The value that is the result of executing the action. The default is null.
        public object Data { get; set; }
    }

    /// <summary>
    /// 表示返回ajax结果。
    /// </summary>
    public class ApiActionResultData<T> : ApiActionResultData, IApiActionResultData<T>
    {
        //
        // Summary:
        //     Gets or sets the value that is the result of executing the action.
        //
        // Returns:
        //     The value that is the result of executing the action. The default is null.
        public new T Data
        {
            get
            {
                // The cast throws InvalidCastException when the untyped Data was set to another
                // type. If T is a value type and Data is null, unboxing throws
                // NullReferenceException.
                return (T)base.Data;
            }
            // This property hides the base one but shares its storage, so both views always see
            // the same value.
            set
            {
                base.Data = value;
            }
        }
    }
}
