/*
 * Holds an application's startup state: instance id, start and completion times, elapsed time, a
 * stopwatch and any startup exception.
 */
using System;
using System.Diagnostics;

namespace Rhythm.Startup
{
    public class ApplicationStartupStatus
    {
        public string AppDomainInstanceId
        {
            get;
            set;
        }

        public bool IsStarted
        {
            get;
            set;
        }

        public bool HasPreStarted { get; set; }

        public DateTime StartTime
        {
            get;
            set;
        }

        public DateTime? CompleteTime
        {
            get;
            set;
        }

        /// <summary>
        /// Internal, so code in the same assembly can set the exception without going through the
        /// public property.
        /// </summary>
        internal Exception startupException;

        public Exception StartupException
        {
            get { return startupException; }
            set { this.startupException = value; }
        }

        public Stopwatch Stopwatch { get; set; }

        public long ElapsedMilliseconds
        {
            get;
            set;
        }
    }
}
