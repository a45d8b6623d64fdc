/*
 * Pairs a lazy value with its own created flag, set separately.
 */
using System.Runtime.CompilerServices;

namespace Rhythm
{
    internal class ContextValueEntry
    {
        public ILazyValue Value { get; set; }

        public bool IsCreated { get; set; }
    }
}
