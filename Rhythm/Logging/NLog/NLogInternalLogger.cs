/*
 * Adapts an NLog logger to NHibernate's IInternalLogger interface. Each level's enabled flag is
 * read straight from the NLog logger. Every logging method goes to Write, for a message object
 * with an optional exception, or to WriteFormat, for a format string and arguments, with the NLog
 * level fixed by the method.
 */
using NHibernate;
using System;

namespace Rhythm.Logging.NLog
{
    /// <summary>
    /// NHibernate's logger over an NLog logger. The *Format methods format with the NLog
    /// factory's default culture.
    /// </summary>
    public class NLogInternalLogger : IInternalLogger
    {
        private readonly global::NLog.Logger log;

        /// <summary>
        /// A null logger is refused here, so no later call needs to check for it.
        /// </summary>
        public NLogInternalLogger(global::NLog.Logger log)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));

            this.log = log;
        }

        public bool IsErrorEnabled => log.IsErrorEnabled;

        public bool IsFatalEnabled => log.IsFatalEnabled;

        public bool IsDebugEnabled => log.IsDebugEnabled;

        public bool IsInfoEnabled => log.IsInfoEnabled;

        public bool IsWarnEnabled => log.IsWarnEnabled;

        public void Error(object message) => Write(global::NLog.LogLevel.Error, message, null);

        public void Error(object message, Exception exception) => Write(global::NLog.LogLevel.Error, message, exception);

        public void ErrorFormat(string format, params object[] args) => WriteFormat(global::NLog.LogLevel.Error, format, args);

        public void Fatal(object message) => Write(global::NLog.LogLevel.Fatal, message, null);

        public void Fatal(object message, Exception exception) => Write(global::NLog.LogLevel.Fatal, message, exception);

        public void Debug(object message) => Write(global::NLog.LogLevel.Debug, message, null);

        public void Debug(object message, Exception exception) => Write(global::NLog.LogLevel.Debug, message, exception);

        public void DebugFormat(string format, params object[] args) => WriteFormat(global::NLog.LogLevel.Debug, format, args);

        public void Info(object message) => Write(global::NLog.LogLevel.Info, message, null);

        public void Info(object message, Exception exception) => Write(global::NLog.LogLevel.Info, message, exception);

        public void InfoFormat(string format, params object[] args) => WriteFormat(global::NLog.LogLevel.Info, format, args);

        public void Warn(object message) => Write(global::NLog.LogLevel.Warn, message, null);

        public void Warn(object message, Exception exception) => Write(global::NLog.LogLevel.Warn, message, exception);

        public void WarnFormat(string format, params object[] args) => WriteFormat(global::NLog.LogLevel.Warn, format, args);

        /// <summary>
        /// The message is the single argument of "{0}", so braces in its text stay literal.
        /// </summary>
        private void Write(global::NLog.LogLevel level, object message, Exception exception)
        {
            // Returning before the event is built skips creating it when the level is off.
            if (!log.IsEnabled(level)) return;
            // The event carries the logger's name and the exception, which is null for the
            // single-argument overloads.
            log.Log(global::NLog.LogEventInfo.Create(level, log.Name, exception, null, "{0}", new object[] { message }));
        }

        private void WriteFormat(global::NLog.LogLevel level, string format, object[] args)
        {
            if (!log.IsEnabled(level)) return;
            // Here the caller's format is parsed, so braces in it are placeholders; no exception
            // is attached on this path.
            log.Log(global::NLog.LogEventInfo.Create(level, log.Name, log.Factory.DefaultCultureInfo, format, args));
        }
    }
}
