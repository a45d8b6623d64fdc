/*
 * A trace that also gives access to its event.
 */
using Rhythm.Diagnostics.Trace;

namespace Rhythm
{
    public interface IEventTrace : ITrace
    {
        IEvent Event { get; }
    }
}
