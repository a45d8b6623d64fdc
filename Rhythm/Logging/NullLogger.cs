/*
 * Satisfies ILogger with empty bodies: level checks return false, every write and flush method
 * returns without effect, and the only state is the wrapper type that SetWrapperType swaps.
 */
using System;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// Discards every call. All levels report disabled, so guarded callers skip building messages.
    /// </summary>
    public class NullLogger : ILogger
    {
        /// <summary>
        /// Kept only so SetWrapperType can return the previous value; nothing else in the class
        /// reads it, and it starts as null.
        /// </summary>
        private Type wrapperType;

        public bool IsDebugEnabled { get { return false; } }

        public bool IsInfoEnabled { get { return false; } }

        public bool IsWarnEnabled { get { return false; } }

        public bool IsErrorEnabled { get { return false; } }

        public bool IsFatalEnabled { get { return false; } }

        public Type SetWrapperType(Type wrapperType)
        {
            // The first call returns null; each later call returns what the call before it set.
            var t = this.wrapperType;
            this.wrapperType = wrapperType;
            return t;
        }

        /// <summary>
        /// Arguments are neither formatted nor stored, so a null message, format or argument array
        /// causes nothing.
        /// </summary>
        public void Debug(object message) { }

        public void Debug(object message, Exception exception) { }

        public void DebugFormat(string format, params object[] args) { }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Info(object message) { }

        public void Info(object message, Exception exception) { }

        public void InfoFormat(string format, params object[] args) { }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Warn(object message) { }

        public void Warn(object message, Exception exception) { }

        public void WarnFormat(string format, params object[] args) { }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Error(object message) { }

        public void Error(object message, Exception exception) { }

        public void ErrorFormat(string format, params object[] args) { }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Fatal(object message) { }

        public void Fatal(object message, Exception exception) { }

        public void FatalFormat(string format, params object[] args) { }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args) { }

        /// <summary>
        /// Events are dropped like every level, whatever the eventType.
        /// </summary>
        public void Event(string eventType, string message) { }

        public void EventFormat(IFormatProvider provider, string format, string eventType, params object[] args) { }

        public void Flush() { }

        public void Flush(TimeSpan timeout) { }

        public Task FlushAsync()
        {
            // An already completed task, so awaiting callers continue at once.
            return Task.CompletedTask;
        }

        public Task FlushAsync(TimeSpan timeout)
        {
            return Task.CompletedTask;
        }
    }
}
