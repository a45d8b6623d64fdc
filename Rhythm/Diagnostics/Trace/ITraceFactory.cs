using Rhythm.EventSourcing;

namespace Rhythm.Diagnostics.Trace
{
    public interface ITraceFactory
    {
        EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj) where TEvent : IEvent;

        EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj, EventBusBase eventBus) where TEvent : IEvent;

        ITrace BeginTrace<TTarget>(TTarget target, string defaultCategory);
    }
}
