/*
 * Stands in for a logger that does not exist yet. Each log, event and flush call is captured as an
 * action, which either runs on the resolved logger or is stored in a bag until one is set. Resolve
 * sets the target but does not replay stored actions; they stay in Queue for the caller to drain.
 * ConcurrentBag does not keep insertion order, so replayed messages may come out in a different
 * order from the one in which they were logged.
 */
using Rhythm.ErrorHandling;
using Rhythm.Threading.Tasks;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    internal class QueuedLogger : ILogger
    {
        /// <summary>
        /// Holds calls captured before Resolve; nothing in this class removes them.
        /// </summary>
        private readonly ConcurrentBag<Action<ILogger>> queue = new ConcurrentBag<Action<ILogger>>();
        private ILogger actual;
        private static readonly Type selfType = typeof(QueuedLogger);
        private Type wrapperType = selfType;

        /// <summary>
        /// Swaps in a new wrapper type and returns the previous one, so a caller can restore it
        /// afterwards.
        /// </summary>
        public Type SetWrapperType(Type wrapperType)
        {
            var t = this.wrapperType;
            this.wrapperType = wrapperType;
            return t;
        }

        public bool IsDebugEnabled
        {
            get
            {
                // Until resolved, every level reports enabled, so calls guarded by these checks
                // still reach the queue instead of being dropped; after that the target logger
                // decides.
                if (actual == null) return true;
                else return actual.IsDebugEnabled;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                if (actual == null) return true;
                return actual.IsFatalEnabled;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                if (actual == null) return true;
                return actual.IsInfoEnabled;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                if (actual == null) return true;
                return actual.IsWarnEnabled;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                if (actual == null) return true;
                return actual.IsErrorEnabled;
            }
        }

        public ConcurrentBag<Action<ILogger>> Queue { get { return queue; } }

        /// <summary>
        /// Only later calls go straight to the logger; actions already in Queue are left for
        /// whoever reads Queue to run against it.
        /// </summary>
        public void Resolve(ILogger logger)
        {
            actual = logger;
        }


        private void AddQueue(Action<ILogger> action)
        {
            // The choice between running now and deferring is made by reading actual at call time,
            // so after Resolve each message is written synchronously on the calling thread.
            if (actual != null) action(actual);
            else queue.Add(action);
        }

        private static string GetOrGenerateExceptionId(Exception exception)
        {
            return ExcepionHandlingExtensions.GetOrGenerateExceptionId(exception);
        }

        public void Debug(object message)
        {
            AddQueue(log => log.Debug(message));
        }

        public void Debug(object message, Exception exception)
        {
            // The exception is marked as logged at call time, even when the message has only
            // entered the queue and has not been written yet.
            if (exception != null) ExcepionHandlingExtensions.MarkAsAlreadyLogged(exception);
            AddQueue(log => log.Debug(message, exception));
        }

        public void DebugFormat(string format, params object[] args)
        {
            AddQueue(log => log.DebugFormat(format, args));
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            AddQueue(log => log.DebugFormat(provider, format, args));
        }

        public void Info(object message)
        {
            AddQueue(log => log.Info(message));
        }

        public void Info(object message, Exception exception)
        {
            if (exception != null) ExcepionHandlingExtensions.MarkAsAlreadyLogged(exception);
            AddQueue(log => log.Info(message, exception));
        }

        public void InfoFormat(string format, params object[] args)
        {
            AddQueue(log => log.InfoFormat(format, args));
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            AddQueue(log => log.InfoFormat(provider, format, args));
        }

        public void Warn(object message)
        {
            AddQueue(log => log.Warn(message));
        }

        public void Warn(object message, Exception exception)
        {
            if (exception != null) ExcepionHandlingExtensions.MarkAsAlreadyLogged(exception);
            AddQueue(log => log.Warn(message, exception));
        }

        public void WarnFormat(string format, params object[] args)
        {
            AddQueue(log => log.WarnFormat(format, args));
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            AddQueue(log => log.WarnFormat(provider, format, args));
        }

        public void Error(object message)
        {
            AddQueue(log => log.Error(message));
        }

        public void Error(object message, Exception exception)
        {
            if (exception != null) ExcepionHandlingExtensions.MarkAsAlreadyLogged(exception);
            AddQueue(log => log.Error(message, exception));
        }

        public void ErrorFormat(string format, params object[] args)
        {
            AddQueue(log => log.ErrorFormat(format, args));
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            AddQueue(log => log.ErrorFormat(provider, format, args));
        }

        public void Fatal(object message)
        {
            AddQueue(log => log.Fatal(message));
        }

        public void Fatal(object message, Exception exception)
        {
            if (exception != null) ExcepionHandlingExtensions.MarkAsAlreadyLogged(exception);
            AddQueue(log => log.Fatal(message, exception));
        }

        public void FatalFormat(string format, params object[] args)
        {
            AddQueue(log => log.FatalFormat(format, args));
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            AddQueue(log => log.FatalFormat(provider, format, args));
        }

        public void Event(string eventType, string message)
        {
            // The check runs eagerly, so the caller gets the error now rather than when the queued
            // action is replayed.
            if (eventType == null)
                throw new ArgumentNullException(nameof(eventType));

            AddQueue(log => log.Event(eventType, message));
        }

        public void EventFormat(IFormatProvider provider, string format, string eventType, params object[] args)
        {
            if (eventType == null) throw new ArgumentNullException(nameof(eventType));
            AddQueue(log => log.EventFormat(provider, format, eventType, args));
        }

        public void Flush()
        {
            // Flushing is deferred like any other call; before Resolve nothing is flushed until
            // the queue is replayed.
            AddQueue(log => log.Flush());
        }

        public void Flush(TimeSpan timeout)
        {
            AddQueue(log => log.Flush(timeout));
        }

        public Task FlushAsync()
        {
            // The returned task belongs to ts, which nothing touches until the queued action runs.
            // That happens right away once resolved, otherwise only when Queue is replayed, so
            // awaiting the task waits on that replay.
            var ts = new TaskCompletionSource<int>();
            // TaskUtility.WrapVoidResult receives both ts and the inner flush task; completing ts
            // is left to that call.
            AddQueue(log => TaskUtility.WrapVoidResult(ts, log.FlushAsync()));
            return ts.Task;
        }

        public Task FlushAsync(TimeSpan timeout)
        {
            var ts = new TaskCompletionSource<int>();
            AddQueue(log => TaskUtility.WrapVoidResult(ts, log.FlushAsync(timeout)));
            return ts.Task;
        }
    }
}
