namespace Rhythm.EventSourcing
{
    /// <summary>
    /// EventHandlerContainer indexes its handler lists by value minus one, so the handled values
    /// run from 1 to 6.
    /// </summary>
    public enum CommandHandleType
    {
        None = 0,
        Legacy = 1,
        OnBegin = 2,
        Process = 3,
        OnFail = 4,
        OnDone = 5,
        OnEnd = 6
    }
}
