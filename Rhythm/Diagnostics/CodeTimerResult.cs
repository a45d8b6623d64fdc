using System;

namespace Rhythm.Diagnostics
{
    public class CodeTimerResult<T>
    {
        public ulong CpuCycles { get; set; }

        public TimeSpan ElapsedTime { get; set; }

        public long ElapsedMilliseconds { get; set; }

        public string ActionName { get; set; }

        public CodeTimerStage Stage { get; set; }

        public T Result { get; set; }

        public int[] GCGenerations { get; set; }
    }
}
