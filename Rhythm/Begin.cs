/*
 * Begin and End are generic events that bracket the trace of another event. Each carries the
 * traced event and a settable indent, and re-declares the inherited Context as IContext over the
 * same base storage. Each builds its message from the traced type's full name, for example "Begin
 * " followed by that name.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// Published when a trace of an event begins.
    /// </summary>
    [Serializable]
    public class Begin<TEvent> : Event where TEvent : IEvent
    {
        public Begin(TEvent @event)
        {
            Event = @event;
        }

        public TEvent Event { get; }

        public int Indent { get; set; }

        /// <summary>
        /// This only hides the base Context. Both accessors read and write base.Context, so a value
        /// set through either declaration is seen by both.
        /// </summary>
        public new IContext Context
        {
            get => base.Context;
            set => base.Context = value;
        }

        public override string Message => "Begin " + typeof(TEvent).FullName;
    }

    /// <summary>
    /// Published when a trace of an event ends.
    /// </summary>
    [Serializable]
    public class End<TEvent> : Event where TEvent : IEvent
    {
        public End(TEvent @event)
        {
            Event = @event;
        }

        public TEvent Event { get; }

        public int Indent { get; set; }

        public new IContext Context
        {
            get => base.Context;
            set => base.Context = value;
        }

        public override string Message => "End " + typeof(TEvent).FullName;
    }
}
