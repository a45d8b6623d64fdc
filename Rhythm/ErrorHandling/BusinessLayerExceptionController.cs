/*
 * Adds a handler that logs each business-layer exception once and then returns the same exception.
 * It logs to the exception's own logger when GetLogger returns one, or else to a "BusinessLayer"
 * logger created once per instance. The invocation trace is appended when one is present, and the
 * exception is marked as logged.
 */
using Rhythm.Logging;

namespace Rhythm.ErrorHandling
{


    /// <summary>
    /// 表示 控制器BusinessLogicLayer异常处理类
    /// </summary>
    [Microsoft.AspNetCore.Mvc.NonController]
    public class BusinessLayerExceptionController : ExceptionHandlerManager
    {

        public BusinessLayerExceptionController()
        {
            this.Handlers.Add(new System.Func<System.Exception, System.Exception>(HandleException));
            defaultlogger = Log.For("BusinessLayer");

        }

        /// <summary>
        ///  默认静态的
        /// </summary>
        public static readonly BusinessLayerExceptionController Instance = new BusinessLayerExceptionController();

        private System.Exception HandleException(System.Exception ex)
        {
            // Works with MarkAsAlreadyLogged below: an exception already marked is returned at
            // once, with no second log entry.
            if (ex.HasAlreadyLogged())
                return ex;
            var ilg = ex.GetLogger() ?? defaultlogger;
            var invoker = ex.GetInvocationTrace();
            if (invoker == null)
                ilg.Error("业务层异常," + ex.Message, ex);
            else
                ilg.Error("业务层异常," + ex.Message + "\r\nInvocation Trace：" + invoker, ex);
            ex.MarkAsAlreadyLogged();
            return ex;

        }

        private ILogger defaultlogger;

    }


}
