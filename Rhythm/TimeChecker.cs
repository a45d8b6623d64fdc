/*
 * Per-key cooldown tracker. IsValid accepts a key the first time, and afterwards only once more
 * than minSeconds have passed since its last accepted time. Each accepted time is recorded under a
 * spin lock, so concurrent callers see one consistent history.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rhythm
{
    internal sealed class TimeChecker<TKey>
    {
        /// <summary>
        /// Not readonly because SpinLock is a mutable struct; a readonly field would hand Enter a
        /// copy that locks nothing.
        /// </summary>
        SpinLock @lock;
        private readonly double minSeconds;
        private readonly Dictionary<TKey, TimeReference> times = new Dictionary<TKey, TimeReference>(1000);
        public TimeChecker(double minSeconds = 30)
        {
            this.minSeconds = minSeconds;
        }

        private class TimeReference
        {
            public DateTime Time;
        }

        public bool IsValid(TKey key)
        {
            var references = times;
            DateTime now = DateTime.Now;
            TimeReference reference = new TimeReference { Time = now };

            DateTime lastTime;
            bool heldLock = false;
            try
            {
                @lock.Enter(ref heldLock);
                TimeReference existing;
                if (!references.TryGetValue(key, out existing))
                {
                    references[key] = reference;
                    return true;
                }
                lastTime = existing.Time;
                // The comparison is strictly greater. With minSeconds 5, a call 5.0 s after the
                // last accepted one is rejected and one 5.1 s after is accepted. A rejected call
                // leaves the stored time unchanged, so retrying does not extend the wait.
                if ((now - lastTime).TotalSeconds > minSeconds)
                {
                    existing.Time = now;
                    return true;
                }
                return false;
            }
            finally
            {
                if (heldLock)
                    @lock.Exit(useMemoryBarrier: true);
            }
        }

        public double MinSeconds
        {
            get { return minSeconds; }
        }
    }
}
