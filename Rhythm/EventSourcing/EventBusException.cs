/*
 * Exceptions thrown by the event bus. A failing handler is wrapped so the message names the event
 * type and the handler's declaring type and method.
 */
using System;

namespace Rhythm.EventSourcing
{
    [Serializable]
    public class EventBusException : Exception
    {
        public EventBusException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A handler failed; the handler's own exception is the inner exception.
    /// </summary>
    [Serializable]
    public class EventHandleException : Exception
    {
        /// <summary>
        /// Any part of the message may be null. The null-conditional reads join as empty text
        /// instead of throwing.
        /// </summary>
        public EventHandleException(EventHandlerInfo handler, Exception innerException)
            : base("Error while handling " + handler?.EventType?.FullName + " in " + handler?.HandlerDeclaringType?.FullName + "." + handler?.HandlerMethod?.Name + ": " + innerException?.Message, innerException)
        {
            Handler = handler;
        }

        public EventHandlerInfo Handler { get; }
    }
}
