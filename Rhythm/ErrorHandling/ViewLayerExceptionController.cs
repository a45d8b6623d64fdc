/*
 * Adds a handler that logs each view-layer exception once, through the exception's own logger or a
 * "ViewLayer" logger fetched on each call, and returns the same exception. The log text is a fixed
 * "View 层异常。" with the invocation trace added when present; the message and stack come only from
 * the exception argument.
 */
using System;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 表示视图 View 层异常处理类
    /// </summary>
    [Microsoft.AspNetCore.Mvc.NonController]
    public class ViewLayerExceptionController : ExceptionHandlerManager
    {

        public static readonly ViewLayerExceptionController Instance = new ViewLayerExceptionController();

        public ViewLayerExceptionController()
        {
            this.Handlers.Add(new System.Func<System.Exception, System.Exception>(HandleException));
        }

        private Exception HandleException(Exception ex)
        {

            if (ex.HasAlreadyLogged())
                return ex;
            var ilg = ex.GetLogger() ?? Logging.Log.For("ViewLayer");
            var invoker = ex.GetInvocationTrace();
            if (invoker == null)
                ilg.Error("View 层异常。", ex);
            else
                ilg.Error("View 层异常。\r\nInvocation Trace：" + invoker, ex);
            ex.MarkAsAlreadyLogged();
            return ex;
        }

    }


}
