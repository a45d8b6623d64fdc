/*
 * Traces an event on top of ObjectTrace and publishes Begin and End pipe events through an event
 * bus. Every constructor chains to the last one. That one stores the event, defaults the bus and
 * decides whether pipe events are raised. Begin is sent by RaisePipeEvent or when a child trace
 * starts, and End is sent when the trace is disposed.
 */
using System;
using Newtonsoft.Json;
using Rhythm.Diagnostics.Trace;

namespace Rhythm
{
    public class EventTrace<TEvent> : ObjectTrace<TEvent>, IEventTrace where TEvent : IEvent
    {
        protected TEvent _eventObj;
        /// <summary>
        /// False when the traced event is an ICommand. Such a trace then publishes neither Begin
        /// nor End pipe events.
        /// </summary>
        protected bool _shouldRaisePipeEvent;

        /// <summary>
        /// Omitted arguments become a new trace id for TEvent, hierarchy 0 and EventBus.Default.
        /// </summary>
        public EventTrace(TEvent eventObj, IContext context) : this(eventObj, context, EventBus.Default) { }
        public EventTrace(TEvent eventObj, IContext context, EventSourcing.EventBusBase eventBus) : this(TraceUtility.NewTraceId(TypeTable<TEvent>.Type), 0, eventObj, context, eventBus) { }

        public EventTrace(int hierarchy, TEvent eventObj, IContext context) : this(hierarchy, eventObj, context, EventBus.Default) { }
        public EventTrace(int hierarchy, TEvent eventObj, IContext context, EventSourcing.EventBusBase eventBus) : this(TraceUtility.NewTraceId(TypeTable<TEvent>.Type), hierarchy, eventObj, context, eventBus) { }

        public EventTrace(string traceId, int hierarchy, TEvent eventObj, IContext context) : this(traceId, hierarchy, eventObj, context, EventBus.Default) { }
        public EventTrace(string traceId, int hierarchy, TEvent eventObj, IContext context, EventSourcing.EventBusBase eventBus) : base(traceId, hierarchy, eventObj, context, eventBus)
        {
            // A null bus falls back to EventBus.Default, so PublishPipeEvent still has a bus to
            // publish on.
            this._eventBus = eventBus ?? EventBus.Default;
            this._eventObj = eventObj;
            this._shouldRaisePipeEvent = !(this._eventObj is EventSourcing.ICommand);
        }

        public override EventTrace<TNewEvent> BeginTrace<TNewEvent>(TNewEvent eventObj, EventSourcing.EventBusBase eventBus)
        {
            // Begin here is for the child event but follows this trace's flag. So a command child
            // under a non-command parent still gets Begin, and the reverse gets none. Indent is 0
            // whatever the hierarchy.
            var trace = base.BeginTrace(eventObj, eventBus);
            if (this._shouldRaisePipeEvent)
            {
                this.PublishPipeEvent(new Begin<TNewEvent>(eventObj)
                {
                    Context = this._context,
                    Indent = 0
                });
            }

            return trace;
        }

        /// <summary>
        /// Constructors publish nothing, so the caller chooses when this trace's own Begin goes
        /// out.
        /// </summary>
        internal EventTrace<TEvent> RaisePipeEvent()
        {
            if (this._shouldRaisePipeEvent)
            {
                this.PublishPipeEvent(new Begin<TEvent>(this._eventObj)
                {
                    Context = this._context,
                    Indent = 0
                });
            }
            return this;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // End goes out only when disposing is true, after the base disposal, with Indent equal
            // to the trace's hierarchy.
            if (disposing && this._shouldRaisePipeEvent)
            {
                var end = new End<TEvent>(this._eventObj)
                {
                    Indent = this.hierarchy,
                    Context = this._context
                };

                this.PublishPipeEvent(end);
            }
        }

        protected void PublishPipeEvent<TPipeEvent>(TPipeEvent @event) where TPipeEvent : IEvent
        {
            // Each pipe event carries this trace's context and the trace itself as the third
            // argument.
            this._eventBus.Publish(@event, this._context, this);
        }

        public TEvent Event
        {
            get { return this._eventObj; }
        }

        IEvent IEventTrace.Event
        {
            get { return this._eventObj; }
        }
    }
}
