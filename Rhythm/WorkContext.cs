/*
 * A work context bundles one job's services, items, culture, traces and child contexts, and its
 * static side tracks which context is current through a replaceable provider, an AsyncLocal one by
 * default. Create remembers the current context and makes the new one current. Dispose puts the
 * remembered one back if the new one is still current, so nested Create/Dispose pairs restore in
 * reverse order. Children share their parent's HttpContext, are disposed with it and count towards
 * its HasError, but CreateChildContext does not make them current. Traces and children are kept in
 * lists locked on themselves, and readers get array copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Rhythm.Context;
using Rhythm.Diagnostics.Trace;
using Rhythm.EventSourcing;
using Rhythm.Globalization;

namespace Rhythm
{
    /// <summary>
    /// The context every job runs in: its services and lazy values, its culture, its traces and
    /// its child contexts. The current one comes from the provider set by Initialize.
    /// </summary>
    public class WorkContext : IContext
    {
        /// <summary>
        /// Shared by every context in the process. Initialize swaps it, and a context made earlier
        /// restores through whichever provider is set when that context is disposed.
        /// </summary>
        private static IContextProvider provider = new AsyncLocalWorkContextProvider();

        private readonly List<ITrace> traces = new List<ITrace>();
        private readonly List<IContext> childs = new List<IContext>();
        private readonly WorkContext parent;
        /// <summary>
        /// The context that was current when Create made this one, restored by Dispose. Only Create
        /// sets it, so it stays null for contexts made with new and for children.
        /// </summary>
        private IContext previous;
        private readonly ContextServiceProvider serviceProvider;
        private bool isDisposed;

        public WorkContext() : this(null)
        {
        }

        protected WorkContext(WorkContext parent)
        {
            this.parent = parent;
            // Each context gets its own service provider over the default dependency manager, so
            // services and lazy values such as Culture belong to this context and are disposed
            // with it.
            this.serviceProvider = new ContextServiceProvider(ContextDependencyManager.Default, this);
            this.Items = new Dictionary<object, object>();
            if (parent != null)
            {
                // A child copies the parent's HttpContext once, at creation; a later change to the
                // parent's is not copied.
                this.HttpContext = parent.HttpContext;
            }
        }

        /// <summary>
        /// Replaces the provider of the current context.
        /// </summary>
        public static void Initialize(IContextProvider contextProvider)
        {
            provider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
        }

        /// <summary>
        /// The current context of the provider.
        /// </summary>
        public static IContext Current
        {
            get => provider.Context;
            set => provider.Context = value;
        }

        /// <summary>
        /// Creates a context and makes it the current one until it is disposed.
        /// </summary>
        public static WorkContext Create()
        {
            IContext previous = null;
            // A provider may throw NotSupportedException on reading or setting the current
            // context. Create then goes on with no previous context, or without making the new one
            // current, and still returns the new context.
            try
            {
                previous = provider.Context;
            }
            catch (NotSupportedException)
            {
            }
            var context = new WorkContext { previous = previous };
            try
            {
                provider.Context = context;
            }
            catch (NotSupportedException)
            {
            }
            return context;
        }

        [JsonIgnore]
        public HttpContext HttpContext { get; set; }

        /// <summary>
        /// The culture of this context, created on first read by the registered culture factory.
        /// </summary>
        public Culture Culture
        {
            get => ServiceProvider.TryGet(out Culture culture) ? culture : null;
            set => ServiceProvider.Set(value);
        }

        public IDictionary<object, object> Items { get; set; }

        public bool HasError
        {
            get
            {
                lock (traces)
                {
                    // An error anywhere in the trace trees, or in any child context (asked
                    // recursively through its HasError), makes this context report one.
                    return traces.Any(HasTraceError) || childs.Any(x => x.HasError);
                }
            }
        }

        [JsonIgnore]
        public ContextServiceProvider ServiceProvider => serviceProvider;

        public IReadOnlyList<ITrace> Traces
        {
            get
            {
                lock (traces)
                {
                    // Readers get a copy, so they can enumerate while other threads add traces.
                    return traces.ToArray();
                }
            }
        }

        public IReadOnlyList<IContext> Childs
        {
            get
            {
                lock (childs)
                {
                    return childs.ToArray();
                }
            }
        }

        public IContext CreateChildContext()
        {
            // Tracked here so Dispose and HasError reach the child; the child is not made current.
            var child = new WorkContext(this);
            lock (childs)
            {
                childs.Add(child);
            }
            return child;
        }

        public EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj) where TEvent : IEvent
        {
            return BeginTrace(eventObj, EventBus.Default);
        }

        /// <summary>
        /// Starts a root trace of the event; it publishes Begin now and End when disposed.
        /// </summary>
        public EventTrace<TEvent> BeginTrace<TEvent>(TEvent eventObj, EventBusBase eventBus) where TEvent : IEvent
        {
            if (eventObj == null)
            {
                throw new ArgumentNullException(nameof(eventObj));
            }
            // An event without a context is bound to this one. An event that already has a context
            // keeps it, although the trace is still filed here.
            if (eventObj.Context == null)
            {
                eventObj.Context = this;
            }
            var trace = new EventTrace<TEvent>(eventObj, this, eventBus);
            AddTrace(trace);
            // The trace is filed before Begin is raised, so handlers of Begin already find it in
            // Traces.
            return trace.RaisePipeEvent();
        }

        /// <summary>
        /// Wraps an arbitrary object as a root trace of this context, with the given default
        /// category.
        /// </summary>
        public ITrace BeginTrace<TTarget>(TTarget target, string defaultCategory)
        {
            var trace = new ObjectTrace<TTarget>(target, this);
            trace.DefaultCategory = defaultCategory;
            AddTrace(trace);
            return trace;
        }

        private void AddTrace(ITrace trace)
        {
            lock (traces)
            {
                traces.Add(trace);
            }
        }

        private static bool HasTraceError(ITrace trace)
        {
            // A trace counts as failed when its object has recorded errors; the null checks let a
            // trace without an object or an error list count as error-free.
            if (trace.TraceObject?.Errors?.Items.Count > 0)
            {
                return true;
            }
            // Otherwise the child traces are searched depth first.
            return trace.Childs != null && trace.Childs.Any(HasTraceError);
        }

        /// <summary>
        /// The default provider: the current context flows with the async calls made inside it.
        /// </summary>
        private sealed class AsyncLocalWorkContextProvider : IContextProvider
        {
            /// <summary>
            /// Static, but AsyncLocal gives each async flow its own value: a value set inside an
            /// awaited method or a started task does not flow back to the caller.
            /// </summary>
            private static readonly System.Threading.AsyncLocal<IContext> current = new System.Threading.AsyncLocal<IContext>();

            public IContext Context
            {
                get => current.Value;
                set => current.Value = value;
            }
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            // Children go first, from a copy of the list, so each child is disposed before the
            // parent's services are.
            foreach (var child in Childs)
            {
                child.Dispose();
            }
            // The finally makes sure the current context is restored even when disposing the
            // services throws.
            try
            {
                serviceProvider.Dispose();
            }
            finally
            {
                try
                {
                    // Only a root context that is still current restores the previous one; if
                    // another context was made current after it, that one is left alone. Example:
                    // Create A, Create B, then Dispose A leaves B current, and disposing B then
                    // makes A current again.
                    if (parent == null && ReferenceEquals(provider.Context, this))
                    {
                        provider.Context = previous;
                    }
                }
                catch (NotSupportedException)
                {
                }
            }
        }
    }
}
