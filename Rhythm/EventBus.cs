using System;
using System.Reflection;
using Rhythm.EventSourcing;

namespace Rhythm
{
    /// <summary>
    /// The bus of plain events: each static On* method of a *Processor class handles the event
    /// type of its first parameter.
    /// </summary>
    public class EventBus : EventBusBase
    {
        public EventBus()
        {
        }

        public EventBus(DependencyManager<object> dependency) : base(dependency)
        {
        }

        /// <summary>
        /// Shared instance, created when the class is first used, on IoC.Default.
        /// </summary>
        public static EventBus Default { get; set; } = new EventBus();

        public void Subscribe<TEvent>(Action<TEvent> eventHandler)
        {
            Subscribe(new EventHandlerInfo(typeof(TEvent), eventHandler, CommandHandleType.Legacy));
        }

        protected override EventHandlerTable InitTable()
        {
            return new EventHandlerTable(null) { IsCommand = false };
        }

        protected override bool IsHandlerMethod(MethodInfo method)
        {
            return EventSourcingUtility.IsEventHandlerMethod(method);
        }
    }
}
