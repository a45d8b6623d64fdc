/*
 * Turns an exception or an error message into a failed ApiActionResult and writes it straight to
 * the HTTP response as JSON. ShouldResponseError decides from the exception's severity whether to
 * answer at all. SetError fills in the message, model state, status code and exception id. The
 * ResponseError overloads either call SetError or set status 500 themselves, then write
 * synchronously through ExecuteResult.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Rhythm.ErrorHandling;
using Rhythm.Logging;


namespace Rhythm.Web
{
    /// <remarks>
    /// 关于异常的格式化，基本是参照ELMAH开源项目的代码，欲了解更多ELMAH请访问：
    /// http://code.google.com/p/elmah/
    /// </remarks>
    public static class AjaxActionResultExtensions
    {
        /// <summary>Determines whether the supplied <see cref="Exception"/> instance
        /// is to be displayed to the routine end-user.</summary>
        public static bool ShouldResponseError(this ApiActionResult ajaxResult, HttpContext context, Exception ex, CustomErrorsMode errorsMode)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            // Only the NeitherLogErrorNorDisplay severity suppresses the response; every other
            // severity returns true.
            if (ex.GetSeverity() == ExceptionSeverity.NeitherLogErrorNorDisplay) //仅忽略
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 输出异常到Ajax返回结果中。
        /// </summary>
        /// <param name="ajaxResult"></param>
        /// <param name="context"></param>
        /// <param name="ex"></param>
        public static void ResponseError(this ApiActionResult ajaxResult, HttpContext context, Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            SetError(ajaxResult, ex);
            ajaxResult.ExecuteResult(context.Response);
        }

        /// <summary>
        /// 设置ajaxResult参数。
        /// </summary>
        /// <param name="ajaxResult">ajax返回结果。</param>
        /// <param name="ex">异常对象。</param>
        public static void SetError(ApiActionResult ajaxResult, Exception ex)
        {
            // Field errors carried by the exception are merged into the result's model state, so
            // they appear in the JSON beside the message.
            var ms = ex.GetModelState();

            if (ms != null && ms.Count > 0)
            {
                ajaxResult.ModelState.Merge(ms);
            }

            ajaxResult.Fail(ex.Message);

            var exInfo = ex.GetExtraInfo();

            // An exception marked NeitherLogErrorButDisplay is reported with status 200, so the
            // client sees operation status fail but no HTTP error. Otherwise an HttpException
            // gives its own code, e.g. 404, and any other exception gives 500.
            if (exInfo != null && exInfo.Severity == ExceptionSeverity.NeitherLogErrorButDisplay)
            {
                ajaxResult.StatusCode(200);
            }
            else
            {
                var httpException = ex as HttpException;
                ajaxResult.StatusCode(httpException == null ? 500 : httpException.StatusCode);
            }

            // The exception id is added to Data only when present, so no null entry is written for
            // exceptions without one.
            var exceptionId = exInfo != null ? exInfo.ExceptionId : null;
            if (exceptionId != null)
            {
                ajaxResult.Item("exceptionId", exceptionId);
            }
        }

        /// <summary>
        /// 输出异常到Ajax返回结果中。
        /// </summary>
        /// <param name="ajaxResult"></param>
        /// <param name="context"></param>
        /// <param name="errorMessage"></param>
        public static void ResponseError(this ApiActionResult ajaxResult, HttpContext context, string errorMessage)
        {
            // Status 500 is set unconditionally here, unlike SetError, which picks the code from
            // the exception.
            ajaxResult.StatusCode(500);
            ajaxResult.Fail(errorMessage);

            context.ClearError();

            ajaxResult.ExecuteResult(context.Response);
        }

        /// <summary>
        /// 输出异常到Ajax返回结果中。
        /// </summary>
        /// <param name="context"></param>
        /// <param name="errorMessage"></param>
        public static void ResponseError(HttpContext context, string errorMessage)
        {
            var ajaxResult = new ApiActionResult();
            ajaxResult.StatusCode(500);
            ajaxResult.Fail(errorMessage);

            context.ClearError();

            ajaxResult.ExecuteResult(context.Response);
        }
    }
}
