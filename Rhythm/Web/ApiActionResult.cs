using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Rhythm.Web
{
    /// <summary>
    /// 表示返回ajax结果。An ApiActionResultData, built with the fluent members below and written
    /// as JSON (AjaxJsonSerializer) with its StatusCode as the response status.
    /// </summary>
    public class ApiActionResult : IActionResult
    {
        private const string SuccessStatus = "success";
        private const string FailStatus = "fail";

        private readonly ApiActionResultData data = new ApiActionResultData
        {
            StatusCode = 200,
            OperationStatus = SuccessStatus,
            ModelState = new ModelStateDictionary(),
        };

        public ApiActionResult()
        {
        }

        /// <summary>
        /// Sends the given model state, or else the executing action's, with the result.
        /// </summary>
        public ApiActionResult(ActionExecutingContext filterContext, ModelStateDictionary modelState)
        {
            data.ModelState = modelState ?? filterContext?.ModelState ?? data.ModelState;
        }

        /// <summary>
        /// Field errors sent with the result; never null.
        /// </summary>
        public ModelStateDictionary ModelState
        {
            get { return data.ModelState; }
        }

        /// <summary>
        /// Marks the operation as failed; the status code is left as it is.
        /// </summary>
        public ApiActionResult Fail()
        {
            data.OperationStatus = FailStatus;
            return this;
        }

        public ApiActionResult Fail(string message)
        {
            data.Message = message;
            return Fail();
        }

        public ApiActionResult StatusCode(int statusCode)
        {
            data.StatusCode = statusCode;
            return this;
        }

        public ApiActionResult StatusCode(HttpStatusCode statusCode)
        {
            return StatusCode((int)statusCode);
        }

        public ApiActionResult RedirectUrl(string url)
        {
            data.Redirect = url;
            return this;
        }

        /// <summary>
        /// Adds or replaces one entry of Data, which becomes a name-to-value map.
        /// </summary>
        public ApiActionResult Item(string key, object value)
        {
            if (!(data.Data is IDictionary<string, object> items))
            {
                data.Data = items = new Dictionary<string, object>();
            }
            items[key] = value;
            return this;
        }

        /// <summary>
        /// Writes the result to the response and returns once it is written.
        /// </summary>
        public void ExecuteResult(HttpResponse response)
        {
            WriteAsync(response).GetAwaiter().GetResult();
        }

        public Task ExecuteResultAsync(ActionContext context)
        {
            return WriteAsync(context.HttpContext.Response);
        }

        /// <summary>
        /// Status and content type can only be set before the response has started; the JSON is
        /// written in any case.
        /// </summary>
        private Task WriteAsync(HttpResponse response)
        {
            if (!response.HasStarted)
            {
                response.StatusCode = data.StatusCode;
                response.ContentType = "application/json; charset=utf-8";
            }
            return response.WriteAsync(AjaxJsonSerializer.Serialize(data), Encoding.UTF8);
        }
    }
}
