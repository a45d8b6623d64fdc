using System;
using System.Collections.Generic;
using Rhythm.Logging;

namespace Rhythm.Diagnostics.Trace
{
    public enum TraceCollectionKind
    {
        Error,
        Warning,
        Debug
    }

    /// <summary>
    /// Entries of one kind; each added entry is logged at the level of its kind.
    /// </summary>
    public class TraceCollection
    {
        private readonly ILogger logger;
        private readonly TraceCollectionKind kind;
        private readonly List<TraceInfo> items = new List<TraceInfo>();
        private Type wrapperType;

        public TraceCollection(ILogger logger, TraceCollectionKind kind)
        {
            this.logger = logger;
            this.kind = kind;
        }

        public IList<TraceInfo> Items => items;

        /// <summary>
        /// The number of entries written to the logger.
        /// </summary>
        public int LogCount { get; private set; }

        public string DefaultCategory { get; set; }

        /// <summary>
        /// Sets the type the logger reports as the caller's wrapper and returns the previous one.
        /// </summary>
        public Type SetWrapperType(Type type)
        {
            var old = wrapperType;
            wrapperType = type;
            if (logger != null)
            {
                logger.SetWrapperType(type);
            }
            return old;
        }

        public void Add(string category, string code, string message, Exception exception)
        {
            Add(new TraceInfo { Category = category, Code = code, Message = message, Exception = exception });
        }

        public void Add(TraceInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            if (info.Category == null)
            {
                info.Category = DefaultCategory;
            }
            lock (items)
            {
                items.Add(info);
            }
            Log(info);
        }

        private void Log(TraceInfo info)
        {
            if (logger == null)
            {
                return;
            }
            var message = (info.Category == null ? "" : "[" + info.Category + "] ")
                + (info.Code == null ? "" : info.Code + " ")
                + (info.Message ?? info.Exception?.Message);
            switch (kind)
            {
                case TraceCollectionKind.Error:
                    logger.Error(message, info.Exception);
                    break;
                case TraceCollectionKind.Warning:
                    logger.Warn(message, info.Exception);
                    break;
                default:
                    logger.Debug(message, info.Exception);
                    break;
            }
            LogCount++;
        }
    }
}
