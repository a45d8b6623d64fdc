/*
 * Holds a handler table and fills it either one handler at a time or by scanning assemblies and
 * types for handler methods, registering each declaring type in the dependency container. Publish
 * runs an event's Legacy handlers synchronously in list order. Subclasses supply the table, the
 * handler-method test, the processor-type search and an OnSubscribe hook.
 */
using Castle.Core;
using Rhythm;
using Rhythm.Diagnostics.Trace;
using Rhythm.ErrorHandling;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace Rhythm.EventSourcing
{
    public abstract class EventBusBase
    {
        /// <summary>
        /// Created by the subclass's InitTable during construction and kept for the bus's whole
        /// lifetime.
        /// </summary>
        protected readonly EventHandlerTable Table;
        protected DependencyManager<object> _dependency;
        protected bool isCommand;
        protected abstract EventHandlerTable InitTable();
        protected abstract bool IsHandlerMethod(MethodInfo method);
        /// <summary>
        /// Records assemblies passed to Init(Assembly); the set ignores repeats, but each call
        /// still scans the assembly again.
        /// </summary>
        public readonly HashSet<Assembly> Assemblies = new HashSet<Assembly>();
        public EventBusBase() : this(IoC.Default)
        {
        }
        /// <summary>
        /// InitTable is virtual and runs here, before any subclass constructor body, so overrides
        /// work on a partly built object.
        /// </summary>
        public EventBusBase(DependencyManager<object> dependency)
        {
            _dependency = dependency;
            Table = InitTable();
        }


        public TEvent Publish<TEvent>(TEvent @event) where TEvent : IEvent
        {
            return Publish(@event, null, null);
        }

        /// <summary>
        /// Handlers run in order on the caller's thread; the first failure is wrapped in
        /// EventHandleException and the remaining handlers are skipped. With no table entry or no
        /// Legacy handlers, the event is returned untouched.
        /// </summary>
        public TEvent Publish<TEvent>(TEvent @event, IContext context, ITrace trace)
            where TEvent : IEvent
        {
            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }


            var ecl = Table.InitEventHandler<TEvent>();
            if (ecl == null)
            {
                return @event;
            }
            List<EventHandlerInfo> handlers = ecl[CommandHandleType.Legacy];
            if (handlers == null || handlers.Count == 0)
            {
                return @event;
            }

            // Context falls back to the event's own Context, then to WorkContext.Current; trace
            // may stay null.
            context = context ?? (@event is IEvent contextEvent ? (contextEvent.Context ?? Rhythm.WorkContext.Current) : Rhythm.WorkContext.Current);
            for (int i = 0; i < handlers.Count; i++)
            {
                var hdr = handlers[i];
                var @delegate = hdr.HandlerDelegate;
                if (@delegate is Action<TEvent> evt)
                {
                    try
                    {
                        evt(@event);
                    }
                    catch (Exception e)
                    {
                        throw new EventHandleException(hdr, e);
                    }
                }
                else if (@delegate is Func<WrapprdHandlerArgument, object> wHandler)
                {
                    try
                    {
                        // The handler's return value is ignored.
                        wHandler(new WrapprdHandlerArgument() { Event = (IEvent)@event, Context = context, Trace = trace });
                    }
                    catch (Exception _e)
                    {
                        var e = _e.GetException();
                        throw new EventHandleException(hdr, e);
                    }
                }
                else
                {
                    throw NewUnSupportedException(hdr);
                }
            }
            return @event;
        }

        /// <summary>
        /// Builds a message naming the event type and the handler method; a null declaring type
        /// leaves an empty name before the dot.
        /// </summary>
        protected static EventBusException NewUnSupportedException(EventHandlerInfo hdr)
        {
            return new EventBusException("Unsupported Event/Command Handler, Event: "
                 + hdr.EventType.FullName + ", Handler: " + hdr.HandlerDeclaringType?.FullName + "." + hdr.HandlerMethod);
        }

        public void Subscribe(EventSubscriber subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }
            subscriber.Start();
        }

        public void Subscribe(EventHandlerInfo subscriber)
        {
            // Adds to the table first and calls the hook second, so OnSubscribe always sees a
            // handler already in the table.
            Table.Subscribe(subscriber);
            OnSubscribe(subscriber);
        }

        protected virtual void OnSubscribe(EventHandlerInfo subscriber)
        {

        }

        public void Unsubscribe<TEvent>(Action<TEvent> eventHandler)
        {
            Table.Unsubscribe(eventHandler);
        }

        /// <summary>
        /// Hands each assembly to Init(Assembly); a null entry throws partway through, after
        /// earlier assemblies have already been subscribed.
        /// </summary>
        public void Init(params Assembly[] assemblies)
        {
            if (assemblies == null)
            {
                throw new ArgumentNullException("assemblies");
            }

            for (int i = 0; i < assemblies.Length; i++)
            {
                Init(assemblies[i]);
            }
        }

        public virtual List<Type> FindProcessorTypes(Type[] types)
        {
            return EventSourcingUtility.FindProcessorTypes(types);
        }

        public void Init(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            Assemblies.Add(assembly);
            var types = assembly.GetTypesWithExcepionHandling();
            // The virtual FindProcessorTypes decides which of the assembly's types are scanned for
            // handlers.
            var handerTypes = FindProcessorTypes(types);

            Init(handerTypes);
        }

        public void Init(params Type[] types)
        {
            Init((IList<Type>)types);
        }
        /// <summary>
        /// A null list is ignored. Types without handler methods are skipped and left out of the
        /// container; other types are registered once, and each of their handlers goes through
        /// Subscribe, so OnSubscribe fires per handler.
        /// </summary>
        public void Init(IList<Type> types)
        {
            if (types == null)
            {
                return;
            }
            for (int i = 0; i < types.Count; i++)
            {
                var list = EventSourcingUtility.GetHandlers(types[i], IsHandlerMethod, isCommand);
                if (list == null || list.Count == 0)
                    continue;

                if (!_dependency.HasComponent(types[i]))
                {
                    _dependency.Register(types[i]);
                }

                for (int j = 0; j < list.Count; j++)
                {
                    var hdr = list[j];
                    Subscribe(hdr);
                }

            }
        }
    }

    /// <summary>
    /// Single argument for handlers of shape Func&lt;WrapprdHandlerArgument, object&gt;, bundling
    /// the event, context and trace.
    /// </summary>
    class WrapprdHandlerArgument
    {
        public IEvent Event;
        public IContext Context;
        public ITrace Trace;
    }
}
