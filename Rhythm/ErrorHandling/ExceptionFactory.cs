/*
 * Builds exceptions for callers to throw. The ModelState overloads create a ModelStateException
 * and pass it through SetValidationSeverity, whose generic argument keeps the return type as
 * ModelStateException. Argument and ArgumentNull wrap the framework's argument exceptions.
 */
using System;
namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 表示异常创建者
    /// </summary>
    public static class ExceptionFactory
    {


        #region 默认的ModelState

        /// <summary>
        /// 返回 放在 ModelState 中的异常. ModelStateException
        /// </summary>

        public static ModelStateException ModelState(string key, string errorMessage)
        {
            return new ModelStateException(key, errorMessage).SetValidationSeverity<ModelStateException>();
        }

        /// <summary>
        /// 返回 放在 ModelState 中的异常.  ModelStateException
        /// </summary>
        public static ModelStateException ModelState(string key, string errorMessage, Exception innerException)
        {

            return new ModelStateException(key, errorMessage, innerException).SetValidationSeverity<ModelStateException>();
        }


        /// <summary>
        /// 返回 放在 ModelState 中的异常.  ModelStateException
        /// </summary>
        public static ModelStateException ModelState(string key, Exception exception)
        {
            // Checked first because exception.Message below would otherwise fail with a
            // NullReferenceException instead of an error that names the parameter.
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            return new ModelStateException(key, exception.Message, exception).SetValidationSeverity<ModelStateException>();
        }
        #endregion

        /// <summary>
        /// 返回  ArgumentException
        /// </summary>
        public static ArgumentException Argument(string paramName, string errorMessage)
        {
            // ArgumentException takes the message first and the name second, the reverse of
            // ArgumentNullException below. The two factory methods hide this and share one
            // (paramName, message) order.
            return new ArgumentException(errorMessage, paramName);
        }

        /// <summary>
        /// 返回  ArgumentNullException
        /// </summary>
        public static ArgumentNullException ArgumentNull(string paramName, string errorMessage)
        {
            return new ArgumentNullException(paramName, errorMessage);
        }


    }


}
