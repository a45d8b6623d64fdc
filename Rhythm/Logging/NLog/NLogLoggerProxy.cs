using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Rhythm.ErrorHandling;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Rhythm.Logging.NLog
{
    /// <summary>
    /// Logger代理
    /// </summary>
    /// <remarks>
    /// 侵入式日志记录器
    /// </remarks>
    public class NLogLoggerProxy : ILogger
    {
        #region Private fields/properties

        private static readonly Type selfType = typeof(NLogLoggerProxy);

        /// <summary>
        /// Gets the current wrapper type.
        /// </summary>
        private Type wrapperType;

        private static CultureInfo invariantCulture;

        #endregion Private fields/properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NLogLoggerProxy" /> class.
        /// </summary>
        public NLogLoggerProxy()
        {
            if (invariantCulture == null)
                invariantCulture = CultureInfo.InvariantCulture;
            log = global::NLog.LogManager.GetLogger(selfType.FullName);
            name = log.Name;
        }

        public NLogLoggerProxy(global::NLog.Logger actualLog)
        {
            // A logger is required because every member below reads log; a null value fails here
            // instead of at the first write.
            if (actualLog == null)
                throw new ArgumentNullException(nameof(actualLog));

            // The logger is held for the lifetime of this proxy and used for all level checks and
            // writes.
            log = actualLog;
            // Caches the logger name once. Every created event carries it as its logger name, so
            // events are attributed to the wrapped logger.
            name = actualLog.Name;
        }

        private static string GetOrGenerateExceptionId(Exception exception)
        {
            return exception.GetOrGenerateExceptionId();
        }
        #endregion Constructor

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether logging is enabled for the
        /// <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <value>A value of <see langword="true" /> if logging is enabled for
        /// the <see cref="LogLevel.Debug" /> level, otherwise it returns
        /// <see langword="false" />.</value>
        public bool IsDebugEnabled => log.IsDebugEnabled;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for the
        /// <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <value>A value of <see langword="true" /> if logging is enabled for
        /// the <see cref="LogLevel.Fatal" /> level, otherwise it returns
        /// <see langword="false" />.</value>
        public bool IsFatalEnabled => log.IsFatalEnabled;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for the
        /// <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <value>A value of <see langword="true" /> if logging is enabled for
        /// the <see cref="LogLevel.Info" /> level, otherwise it returns
        /// <see langword="false" />.</value>
        public bool IsInfoEnabled => log.IsInfoEnabled;

        /// <summary>
        /// Gets a value indicating whether logging is enabled for the
        /// <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <value>A value of <see langword="true" /> if logging is enabled for
        /// the <see cref="LogLevel.Warn" /> level, otherwise it returns
        /// <see langword="false" />.</value>
        public bool IsWarnEnabled => log.IsWarnEnabled;

        /// <summary>
        /// Reads the engine's current configuration on every access, so the result changes when
        /// logging rules are reconfigured.
        /// </summary>
        public bool IsErrorEnabled => log.IsErrorEnabled;

        #endregion Public properties

        /// <summary>
        /// Sets the current wrapper type.
        /// </summary>
        /// <remarks>
        /// Use this property when you need custom method to be able to write through trace callsite.
        /// You must call this method in your custom method.
        /// </remarks>
        /// <param name="wrapperType">Custom wrapper type</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Type SetWrapperType(Type wrapperType)
        {
            // Returns the previous wrapper type so a custom method can set its own type and later
            // restore the old one. The field is shared by every call on this instance, so the
            // value stays in effect until it is set again.
            var prevWrapperType = this.wrapperType;
            // Passing null clears the wrapper type, and the "wrapperType" property is then no
            // longer added to events.
            this.wrapperType = wrapperType;
            return prevWrapperType;
        }

        #region Public methods

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Debug(object message)
        {
            // Returns before any event is allocated when Debug is off. This keeps disabled logging
            // cheap, and it matters because every method here is marked for aggressive inlining.
            if (!IsDebugEnabled)
            {
                return;
            }

            // Builds the event through the object-message overload with a null format provider.
            // The message object is stored as given and rendered by the logging engine, so a null
            // message still produces an event rather than an exception here.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, null, message);

            if (wrapperType != null)
            {
                // The property key comes from nameof(wrapperType) and is therefore "wrapperType".
                // Renaming the field changes the key that layouts or call-site lookups read from
                // the event properties.
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Debug(string message,Exception exception)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // Attaches the exception to the event and passes no format arguments. The message
            // string is the whole text, and the exception travels separately for exception layouts
            // to render.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, exception, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }


        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Debug(string message)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // The cast to object selects the object-message overload, so the text is stored as a
            // value rather than treated as a format template. Braces in the text stay literal, as
            // in "{id}".
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, null, (object)message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Debug(object message, Exception exception)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // Wraps the message as the single argument of "{0}". This renders any object through
            // normal formatting while still attaching the exception, and braces inside the
            // message's own text are not parsed.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, exception, null, "{0}", new object[] { message });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DebugFormat(string format, params object[] args)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // Formats with the logger factory's default culture rather than the thread culture.
            // Numbers and dates therefore follow the engine configuration; for example, 1.5
            // renders as "1.5" when that culture is invariant.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, log.Factory.DefaultCultureInfo, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Debug" /> level.
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // The caller's provider controls culture-sensitive formatting of args. A null provider
            // leaves the choice to the engine.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Debug, name, provider, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(object message)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(string message, Exception exception)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, exception, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(string message)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, null, (object)message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }



        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(object message, Exception exception)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            // Same "{0}" wrapping as the Debug overload: the object is rendered by formatting and
            // the exception is attached separately.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, exception, null, "{0}", new object[] { message });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InfoFormat(string format, params object[] args)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            // Uses the factory default culture, as in DebugFormat.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, log.Factory.DefaultCultureInfo, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Info" /> level.
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, provider, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(object message)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(string message, Exception exception)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, exception, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(string message)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, null, (object)message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(object message, Exception exception)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            // Same "{0}" wrapping, here at Warn level.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, exception, null, "{0}", new object[] { message });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WarnFormat(string format, params object[] args)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, log.Factory.DefaultCultureInfo, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Warn" /> level.
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            if (!IsWarnEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Warn, name, provider, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(object message)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, null, message);
            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }
            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(string message, Exception exception)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, exception, null, message);
            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }
            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(string message)
        {
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, null, (object)message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(object message, Exception exception)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            // Same "{0}" wrapping, here at Error level.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, exception, null, "{0}", new object[] { message });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }


        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ErrorFormat(string format, params object[] args)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, log.Factory.DefaultCultureInfo, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, provider, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <typeparam name="TArgument0">Type of arg0.</typeparam>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="arg0">First argument to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ErrorFormat<TArgument0>(string format, TArgument0 arg0)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            // Packs the generic argument into an object array, boxing value types. The null
            // provider leaves culture choice to the engine.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, null, format, new object[] { arg0 });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <typeparam name="TArgument0">Type of arg0.</typeparam>
        /// <typeparam name="TArgument1">Type of arg1.</typeparam>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="arg0">First argument to format</param>
        /// <param name="arg1">Second argument to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ErrorFormat<TArgument0, TArgument1>(string format,
            TArgument0 arg0,
            TArgument1 arg1)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            // The arguments fill {0} and {1} in order; for example, format "{0} of {1}" with 3 and
            // 10 gives "3 of 10".
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, null, format, new object[] { arg0, arg1 });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Error" /> level.
        /// </summary>
        /// <typeparam name="TArgument0">Type of arg0.</typeparam>
        /// <typeparam name="TArgument1">Type of arg1.</typeparam>
        /// <typeparam name="TArgument2">Type of arg2.</typeparam>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="arg0">First argument to format</param>
        /// <param name="arg1">Second argument to format</param>
        /// <param name="arg2">Third argument to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ErrorFormat<TArgument0, TArgument1, TArgument2>(
            string format,
            TArgument0 arg0,
            TArgument1 arg1,
            TArgument2 arg2)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            // Three arguments fill {0} to {2} in order. Extra placeholders beyond the supplied
            // arguments are left to the engine's formatting rules.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Error, name, null, format, new object[] { arg0, arg1, arg2 });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Fatal(object message)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Fatal(string message, Exception exception)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, exception, null, message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Fatal(string message)
        {
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, null, (object)message);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="message">A <see langword="string" /> to be written.</param>
        /// <param name="exception">An exception to be logged.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Fatal(object message, Exception exception)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            // Same "{0}" wrapping, here at Fatal level.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, exception, null, "{0}", new object[] { message });

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FatalFormat(string format, params object[] args)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            // Uses the factory default culture, as in DebugFormat.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, log.Factory.DefaultCultureInfo, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Writes the diagnostic message and exception at the <see cref="LogLevel.Fatal" /> level.
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Fatal, name, provider, format, args);

            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        #endregion Public methods

        /// <summary>
        /// 记录一个事件
        /// </summary>
        /// <param name="eventType">事件类型</param>
        /// <param name="message">事件信息_有可能是堆栈信息</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Event(string eventType, string message)
        {
            // Events are written at Info level, so they are dropped whenever Info is disabled. The
            // eventType check runs only after this, which means a null eventType does not throw
            // while Info is off.
            if (!IsInfoEnabled)
            {
                return;
            }

            // A null eventType is rejected because it is stored as the EventType property and
            // embedded in the text.
            if (eventType == null)
            {
                throw new ArgumentNullException(nameof(eventType));
            }

            // The text combines type and message. For example, eventType "Login" with message "ok"
            // gives "[Event Login]:ok", and a null message gives "[Event Login]:".
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, null,
                (object)$"[Event {eventType}]:{message}");
            // Stores the event type as a separate "EventType" property so layouts and filters can
            // match on it without parsing the text.
            logEvent.Properties["EventType"] = eventType;
            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }
            log.Log(logEvent);
        }

        /// <summary>
        /// 记录一个事件
        /// </summary>
        /// <param name="provider">Format provider for the message</param>
        /// <param name="format">Format of the diagnostic message.</param>
        /// <param name="eventType">事件类型</param>
        /// <param name="args">Arguments to format</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void EventFormat(IFormatProvider provider, string format, string eventType, params object[] args)
        {
            // Like Event, this is gated on Info, and the null check on eventType runs only when
            // Info is enabled.
            if (!IsInfoEnabled)
            {
                return;
            }

            if (eventType == null)
            {
                throw new ArgumentNullException(nameof(eventType));
            }

            // Unlike Event, the text comes only from format and args with no "[Event ...]" prefix.
            // The type is carried solely by the EventType property.
            var logEvent = LogEventInfo.Create(global::NLog.LogLevel.Info, name, provider, format, args);
            logEvent.Properties["EventType"] = eventType;
            if (wrapperType != null)
            {
                logEvent.Properties[nameof(wrapperType)] = wrapperType;
            }

            log.Log(logEvent);
        }

        /// <summary>
        /// Flush any pending log messages (in case of asynchronous targets).
        /// </summary>
        /// <param name="timeout">Maximum time to allow for the flush</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Flush(TimeSpan timeout)
        {
            // Tracks whether the monitor was actually acquired, so that finally releases only a
            // lock this call owns.
            bool lockTaken = false;
            try
            {
                // Try to lock this so that we don't hold everyone up if logging is blocked
                Monitor.TryEnter(this, ref lockTaken);
                // TryEnter without a timeout returns at once. When another caller is already
                // flushing through this instance, this call skips the flush instead of waiting
                // behind it.
                if (lockTaken)
                {
                    // Flushes all targets of the global log manager, not only this logger's
                    // targets, waiting at most the given timeout.
                    global::NLog.LogManager.Flush(timeout);
                }
            }
            finally
            {
                // Exit is called only when the lock was taken; calling Exit on an unowned monitor
                // throws SynchronizationLockException.
                if (lockTaken)
                    Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Flush any pending log messages (in case of asynchronous targets).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Flush()
        { 
            // Same acquire-or-skip pattern as the timed overload, but it uses the log manager's
            // default flush timeout.
            bool lockTaken = false; 
            try
            {
                // Try to lock this so that we don't hold everyone up if logging is blocked
                Monitor.TryEnter(this, ref lockTaken);
                if (lockTaken)
                {
                    // Flushes every target known to the global log manager.
                    global::NLog.LogManager.Flush();
                }
            }   
            finally
            {
                // Releases only when acquired, as in the timed overload.
                if (lockTaken)
                    Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Flush any pending log messages (in case of asynchronous targets).
        /// </summary>
        public Task FlushAsync() => Task.Run(() => Flush());

        /// <summary>
        /// Runs the blocking flush on a thread-pool thread. The returned task completes even when
        /// the flush was skipped because the lock was busy.
        /// </summary>
        public Task FlushAsync(TimeSpan timeout) => Task.Run(() => Flush(timeout));

        #region API for Microsoft.Extensions.Logging

        /// <summary>
        /// Is the given log level enabled?
        /// </summary>
        /// <param name="logLevel"></param>
        /// <returns></returns>
        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // Maps Microsoft.Extensions.Logging levels onto the engine's levels one to one, with
            // Information mapped to Info, Warning to Warn and Critical to Fatal.
            switch (logLevel)
            {
                case Microsoft.Extensions.Logging.LogLevel.Trace:
                    // Trace is reported here even though this class has no Trace write methods.
                    return log.IsTraceEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Debug:
                    return log.IsDebugEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Information:
                    return log.IsInfoEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Warning:
                    return log.IsWarnEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Error:
                    return log.IsErrorEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Critical:
                    return log.IsFatalEnabled;
                // None and any value outside the enum throw ArgumentOutOfRangeException instead of
                // returning false, so callers must not pass None as a query.
                case Microsoft.Extensions.Logging.LogLevel.None:
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        #endregion

        /// <summary>
        /// Set only by the constructors, and read by every level check and write.
        /// </summary>
        private global::NLog.Logger log;

        /// <summary>
        /// Logger name copied from the wrapped logger and stamped on every event.
        /// </summary>
        private string name;
    }

}
