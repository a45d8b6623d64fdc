/*
 * Adds a handler that logs controller-layer exceptions and returns them unchanged. It returns
 * early for exceptions already marked as logged. Otherwise it uses the exception's attached logger
 * or a "ControllerLayer" logger fetched on each call, writes one error entry with the trace added
 * when GetInvocationTrace returns one, and then marks the exception.
 */
using System;
namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 控制器 Controller 层异常处理类
    /// </summary>
    [Microsoft.AspNetCore.Mvc.NonController]
    public class ControllerLayerExceptionController : ExceptionHandlerManager
    {
        public ControllerLayerExceptionController()
        {

            this.Handlers.Add(new System.Func<System.Exception, System.Exception>(HandleException));
        }

        public static readonly ControllerLayerExceptionController Instance = new ControllerLayerExceptionController();
        private Exception HandleException(Exception ex)
        {
            if (ex.HasAlreadyLogged())
                return ex;
            var ilg = ex.GetLogger() ?? Logging.Log.For("ControllerLayer");
            var invoker = ex.GetInvocationTrace();
            if (invoker == null)
                ilg.Error("Controller 层异常," + ex.Message, ex);
            else
                ilg.Error("Controller 层异常。\r\nInvocation Trace：" + invoker, ex);
            ex.MarkAsAlreadyLogged();
            return ex;

        }
    }
}
