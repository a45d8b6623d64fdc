using System;
using System.Threading;

namespace Rhythm.Data {
    /// <summary>
    /// Ids are the 14-digit local timestamp followed by a four-digit sequence, e.g. 2 PM on a given
    /// day with seq 7 gives "…1400000007".
    /// </summary>
    public class StringIdGenerator : IIdGenerator<string> {

        private static StringIdGenerator instance = new StringIdGenerator();

        public static StringIdGenerator Instance {
            get { return instance; }
            set { instance = value; }
        }

        private int idSeq=0;

        public string Generate() {
            return Generate(DateTime.Now);
        }

        public string Generate(DateTime time) {
            var seq = Interlocked.Increment(ref idSeq);
            // The sequence wraps after 9000, so ids repeat if more than 9000 are made within one
            // second; only the last thread to pass 9000 resets it.
            if (seq > 9000) {
                Interlocked.CompareExchange(ref idSeq, 1, seq);
                return Generate(time);
            }
            return $"{time.ToString("yyyyMMddHHmmss")}{seq.ToString("0000")}";
        }
    }
}
