/*
 * Adds a handler that logs each data-layer exception at most once, using the mark that is checked
 * first and set last. It uses the exception's own logger or a "DataLayer" logger fetched on each
 * call. For ex.Message "timeout" with no trace, the entry reads "数据层异常: timeout。"; a trace goes
 * after a line break.
 */
using System;
namespace Rhythm.ErrorHandling
{

    /// <summary>
    /// 表示数据 DataLayer 层异常处理类
    /// </summary>
    [Microsoft.AspNetCore.Mvc.NonController]
    public class DataLayerExceptionController : ExceptionHandlerManager
    {

        public DataLayerExceptionController()
        {
            this.Handlers.Add(new System.Func<System.Exception, System.Exception>(HandleException));
        }
        private Exception HandleException(Exception ex)
        {
            if (ex.HasAlreadyLogged())
                return ex;
            var ilg = ex.GetLogger() ?? Logging.Log.For("DataLayer");
            var invoker = ex.GetInvocationTrace();
            if (invoker == null)
                ilg.Error("数据层异常: " + ex.Message + "。", ex);
            else
                ilg.Error("数据层异常: " + ex.Message + "。\r\nInvocation Trace：" + invoker, ex);

            ex.MarkAsAlreadyLogged();
            return ex;
        }
        public static readonly DataLayerExceptionController Instance = new DataLayerExceptionController();
    }
}
