using System;
using Rhythm.ErrorHandling;

namespace Rhythm
{
    /// <summary>
    /// Base of business services.
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// Marks the exception as a validation error, to be thrown by the caller.
        /// </summary>
        public static Exception ValidationError<TException>(TException exception) where TException : Exception
        {
            return exception.SetValidationSeverity<TException>();
        }
    }

    public abstract class ServiceBase<TSelf> : ServiceBase where TSelf : ServiceBase<TSelf>
    {
    }

    [Serializable]
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
