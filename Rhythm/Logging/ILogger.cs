using System;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    /// <remarks>
    /// The members shared by QueuedLogger and the NLog proxy. Events are written at Info level.
    /// </remarks>
    public interface ILogger
    {
        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        /// <summary>
        /// Sets the type whose frames are skipped when the call site is looked up, and returns the
        /// previous one so the caller can restore it.
        /// </summary>
        Type SetWrapperType(Type wrapperType);

        void Debug(object message);

        void Debug(object message, Exception exception);

        void DebugFormat(string format, params object[] args);

        void DebugFormat(IFormatProvider provider, string format, params object[] args);

        void Info(object message);

        void Info(object message, Exception exception);

        void InfoFormat(string format, params object[] args);

        void InfoFormat(IFormatProvider provider, string format, params object[] args);

        void Warn(object message);

        void Warn(object message, Exception exception);

        void WarnFormat(string format, params object[] args);

        void WarnFormat(IFormatProvider provider, string format, params object[] args);

        void Error(object message);

        void Error(object message, Exception exception);

        void ErrorFormat(string format, params object[] args);

        void ErrorFormat(IFormatProvider provider, string format, params object[] args);

        void Fatal(object message);

        void Fatal(object message, Exception exception);

        void FatalFormat(string format, params object[] args);

        void FatalFormat(IFormatProvider provider, string format, params object[] args);

        /// <summary>
        /// 记录一个事件
        /// </summary>
        void Event(string eventType, string message);

        /// <summary>
        /// 记录一个事件
        /// </summary>
        void EventFormat(IFormatProvider provider, string format, string eventType, params object[] args);

        /// <summary>
        /// Writes out pending entries (for asynchronous targets).
        /// </summary>
        void Flush();

        void Flush(TimeSpan timeout);

        Task FlushAsync();

        Task FlushAsync(TimeSpan timeout);
    }
}
