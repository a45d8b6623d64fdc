/*
 * Extension methods that read or set an event's context after a null check, and fetch an event
 * attached to an exception's Data.
 */
using Newtonsoft.Json;
using System;

namespace Rhythm
{
    public static class EventExtensions
    {
        const string ExceptionEventKey = "_Rhythm.Event";
        const string ExceptionEventTypeKey = "_Rhythm.EventType";


        public static IContext GetContext(this IEvent @event)
        {
            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }
            return @event.Context;
        }

        public static void SetContext(this IEvent @event, IContext context)
        {
            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }
            @event.Context = context;
        }

        /// <summary>
        /// Yields null when Data has no entry under the key or the entry is not an IEvent.
        /// </summary>
        public static IEvent GetEvent(this Exception ex)
        {
            return ex.Data[ExceptionEventKey] as IEvent;
        }
    }
}
