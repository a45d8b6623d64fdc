using System;
using Rhythm.Logging;

namespace Rhythm.Diagnostics.Trace
{
    /// <summary>
    /// The entries recorded by one trace; each entry is also written to the trace's logger.
    /// </summary>
    public class TraceObject
    {
        public TraceObject(string traceId, string parentTraceId, int hierarchy) : this(traceId, parentTraceId, hierarchy, null, null)
        {
        }

        public TraceObject(string traceId, string parentTraceId, int hierarchy, Type target, ILogger logger)
        {
            TraceId = traceId;
            ParentTraceId = parentTraceId;
            Hierarchy = hierarchy;
            Target = target;
            Errors = new TraceCollection(logger, TraceCollectionKind.Error);
            Warnings = new TraceCollection(logger, TraceCollectionKind.Warning);
            Debuggings = new TraceCollection(logger, TraceCollectionKind.Debug);
        }

        public string TraceId { get; }

        public string ParentTraceId { get; }

        public int Hierarchy { get; }

        public Type Target { get; }

        public TraceCollection Errors { get; }

        public TraceCollection Warnings { get; }

        public TraceCollection Debuggings { get; }
    }
}
