using System;
using System.Collections.Generic;

namespace Rhythm.Diagnostics.Trace
{
    /// <summary>
    /// A node of a trace tree: the errors, warnings and debug entries recorded for one target,
    /// and the traces begun from it.
    /// </summary>
    public interface ITrace : IDisposable
    {
        TraceObject TraceObject { get; }

        IList<ITrace> Childs { get; }

        object SourceObject { get; }

        IObservable<ITrace> OnBeginTrace { get; }

        string DefaultCategory { get; set; }

        void Error(string message);

        void Error(string errorCategory, string errorCode, string message);

        Exception Error(string message, Exception ex);

        Exception Error(string errorCategory, string errorCode, Exception ex);

        Exception Error(string errorCategory, string errorCode, string message, Exception ex);

        Exception Error(Exception ex);

        Exception Error(TraceInfo info);

        void Warning(string message, Exception ex = null);

        void Debugging(string message, Exception ex = null);

        void Flush();
    }
}
