/*
 * An event carries a context that callers can read and replace.
 */
namespace Rhythm
{
    public interface IEvent
    {
        IContext Context { get; set; }
    }
}
