/*
 * Abstract base for events: each carries a context, a lazily created item dictionary and a message
 * that subclasses supply. Its constructors start it empty, from a context, or from another event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Rhythm
{
    [Serializable]
    public abstract class Event : IEvent
    {
        /// <summary>
        /// Stays null until Items is first read, so an event that never uses items allocates no
        /// dictionary.
        /// </summary>
        IDictionary<string, object> items = null;
        IContext context;

        [ReadOnly(true)]
        public abstract string Message { get; }

        [DebuggerStepThrough]
        public Event()
        {

        }

        [DebuggerStepThrough]
        public Event(IContext wc)
        {
            if (wc != null)
            {
                this.context = wc;
            }
        }

        [DebuggerStepThrough]
        public Event(Event @event)
        {
            if (@event == null) { throw new ArgumentNullException(nameof(@event)); }
            this.context = @event.context;
            // Copies the entries into a new dictionary, so adding or removing keys on the copy
            // leaves the source unchanged. The values themselves are shared.
            if (@event.items != null) { this.items = new Dictionary<string, object>(@event.items); }
        }

        [DebuggerStepThrough]
        public Event(IEvent @event)
        {
            // Unlike the Event overload, this one carries over only the context and no items.
            if (@event == null) { throw new ArgumentNullException(nameof(@event)); }
            this.context = @event.Context;

        }

        [ReadOnly(true)]
        public IDictionary<string, object> Items
        {
            get
            {
                if (items == null)
                {
                    items = new Dictionary<string, object>();
                }
                return items;
            }
            set
            {
                // Null is accepted here, and the next read then creates a fresh empty dictionary.
                this.items = value;
            }
        }

        /// <summary>
        /// Json.NET skips this, so serialized events keep items but lose their context. The
        /// internal and explicit IEvent accessors share one field.
        /// </summary>
        [JsonIgnore]
        [ReadOnly(true)]
        internal IContext Context
        {
            get
            {
                return this.context;
            }
            set
            {
                this.context = value;
            }
        }

        /// <summary>
        /// the context, could be a work context or HttpContext
        /// </summary>
        [JsonIgnore]
        [ReadOnly(true)]
        IContext IEvent.Context
        {
            get
            {
                return this.context;
            }
            set
            {
                this.context = value;
            }
        }
    }
}
