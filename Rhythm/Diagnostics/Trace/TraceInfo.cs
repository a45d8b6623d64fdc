using System;

namespace Rhythm.Diagnostics.Trace
{
    public class TraceInfo
    {
        public string Message { get; set; }

        public string Code { get; set; }

        public string Category { get; set; }

        public Exception Exception { get; set; }
    }
}
