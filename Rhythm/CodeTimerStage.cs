/*
 * Bit flags for timer stages; values combine with bitwise OR.
 */
using System;

namespace Rhythm
{
    [Flags]
    public enum CodeTimerStage
    {
        None = 0,
        HighPriority = 1 << 0,
        Preapare = 1 << 1,
    }
}
