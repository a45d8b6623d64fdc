using System;
using System.Diagnostics;
using System.Text;

namespace Rhythm.Logging
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Writes the message at Debug level when the returned object is disposed. The builder is
        /// read then, so text appended meanwhile is included. With TraceOptions.DateTime the start
        /// time and the elapsed milliseconds are added; other options are ignored.
        /// </summary>
        public static IDisposable BeginContext(this ILogger logger, StringBuilder message, TraceOptions options)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            return new LogContext(logger, message, options);
        }

        private sealed class LogContext : IDisposable
        {
            private readonly ILogger logger;
            private readonly StringBuilder message;
            private readonly TraceOptions options;
            private readonly DateTime start = DateTime.Now;
            private readonly Stopwatch watch = Stopwatch.StartNew();
            private bool disposed;

            public LogContext(ILogger logger, StringBuilder message, TraceOptions options)
            {
                this.logger = logger;
                this.message = message;
                this.options = options;
            }

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                if (!logger.IsDebugEnabled) return;

                if ((options & TraceOptions.DateTime) == TraceOptions.DateTime)
                    logger.DebugFormat("{0} [{1:yyyy-MM-dd HH:mm:ss.fff}, {2} ms]", message, start, watch.ElapsedMilliseconds);
                else
                    logger.Debug(message?.ToString());
            }
        }
    }
}
