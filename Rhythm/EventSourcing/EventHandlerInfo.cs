/*
 * Records reflected facts about event handler methods and keeps handler lists per event type,
 * split into slots by CommandHandleType. EventHandlerInfo captures a handler's method and
 * parameter types and, for command events, the command input and output types. EventHandlerTable
 * keeps one EventHandlerContainer per event type in a concurrent dictionary. Subscribe adds a
 * handler to its type's slot and copies in handlers already registered for ancestor types,
 * InitEventHandler repeats that copy for every slot, and Unsubscribe removes a delegate from its
 * own type and from derived types. IsChild decides what counts as an ancestor, including generic
 * base classes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Rhythm.Collections.Specialized;

namespace Rhythm.EventSourcing
{
    /// <summary>
    /// Groups the handler lists of one event type, with one list per handle type.
    /// </summary>
    public class EventHandlerContainer
    {
        public List<EventHandlerInfo>[] Handlers { get; set; }

        /// <summary>
        /// Maps the enum value to an array slot by subtracting one, so value 1 lands in slot 0; a
        /// container built with a single slot accepts only a key whose value is 1, and any other
        /// key throws IndexOutOfRangeException.
        /// </summary>
        public List<EventHandlerInfo> this[CommandHandleType key] => Handlers[(int) key - 1];

        public bool Inited { get; set; }
    }

    /// <summary>
    /// Describes one subscribed handler: the event type it is keyed under, its method and optional
    /// delegate, and the command input and output types when the event is a command.
    /// </summary>
    [DebuggerDisplay("EventType = {EventType},EventHandler = {HandlerDelegate}")]
    public class EventHandlerInfo
    {
        public Type EventType;
        public Type[] ParameterTypes;
        /// <summary>
        /// Holds the parameters after the first one, or null when the method has at most one
        /// parameter.
        /// </summary>
        public RangeList<ParameterInfo> References;
        public CommandHandleType HandleType;
        public bool IsCommand;
        public Type CommandInputType;
        public Type CommandOutputType;
        public bool RequireEventTypeMatchCheck;
        /// <summary>
        /// Set only by the constructor that takes a delegate; Unsubscribe matches handlers by
        /// reference against this field.
        /// </summary>
        public Delegate HandlerDelegate;
        public MethodInfo HandlerMethod;
        public Type HandlerReturnType;

        private Type m_HandlerDeclaringType;

        public EventHandlerInfo() { }

        /// <summary>
        /// Takes the method from the delegate, runs the full constructor with it, and then keeps
        /// the delegate itself.
        /// </summary>
        public EventHandlerInfo(Type eventType, Delegate eventHandler, CommandHandleType handleTyp) :
            this(eventType, eventHandler.Method, handleTyp)
        {
            HandlerDelegate = eventHandler;
        }
        public EventHandlerInfo(Type eventType, MethodInfo method, CommandHandleType handleTyp) :
            this(method, method.DeclaringType, eventType, handleTyp)
        { }

        /// <summary>
        /// Throws ArgumentNullException when method, declaringType or eventType is null.
        /// </summary>
        public EventHandlerInfo(MethodInfo method, Type declaringType, Type eventType, CommandHandleType handleType)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));

            if (declaringType == null)
                throw new ArgumentNullException(nameof(declaringType));

            if (eventType == null)
                throw new ArgumentNullException(nameof(eventType));

            var parameters = method.GetParameters();
            // Example: a method taking (MyEvent e, IService s, ILogger l) gives a range over the
            // last two parameters, starting at index 1 with count 2.
            var references = parameters.Length > 1 ? new RangeList<ParameterInfo>(parameters, 1, parameters.Length - 1) : null;

            this.EventType = eventType ?? parameters[0].ParameterType;
            this.References = references;
            this.HandlerDeclaringType = declaringType;
            this.ParameterTypes = new Type[parameters.Length];
            this.HandleType = handleType;
            this.IsCommand = EventSourcingUtility.IsCommandType(eventType);

            if (this.IsCommand)
            {
                var cmdGenericDef = EventSourcingUtility.commandInterfaceGenericDefType;
                // Looks for the closed form of the command interface that eventType implements;
                // its two generic arguments are taken as input and output type, in that order, and
                // both stay null when none is found.
                var inputOutputType = EventSourcingUtility.GetBaseImplType(eventType, cmdGenericDef);
                if (inputOutputType != null)
                {
                    var types = inputOutputType.GetGenericArguments();
                    this.CommandInputType = types[0];
                    this.CommandOutputType = types[1];
                }
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterTypes[i] = parameters[i].ParameterType;
            }

            this.HandlerMethod = method;
            this.HandlerDeclaringType = method.DeclaringType;
            this.HandlerReturnType = method.ReturnType;
            // Runs last, after every other field is set, because the whole instance is handed to
            // EventSourcingUtility.IsAsync.
            this.IsAsync = EventSourcingUtility.IsAsync(this);
        }

        public bool IsAsync { get; set; }
        public Type HandlerDeclaringType { get => m_HandlerDeclaringType; set => m_HandlerDeclaringType = value; }
    }

    /// <summary>
    /// Registry of handlers for one dispatcher, keyed by event type; IsCommand decides whether new
    /// containers get six slots or one.
    /// </summary>
    public class EventHandlerTable
    {
        internal readonly System.Collections.Concurrent.ConcurrentDictionary<Type, EventHandlerContainer> HandlerContainers = new System.Collections.Concurrent.ConcurrentDictionary<Type, EventHandlerContainer>();
        internal readonly System.Collections.Concurrent.ConcurrentDictionary<Type, Delegate> FactoryMap = new System.Collections.Concurrent.ConcurrentDictionary<Type, Delegate>();

        private ICommandDispatcher _dispatcher;

        public bool IsCommand { get; set; }

        public SpinLock spinLock = new SpinLock(true);

        public EventHandlerTable(ICommandDispatcher eventDispatcherBase)
        {
            this._dispatcher = eventDispatcherBase;
        }

        public void Subscribe<TEvent>(EventHandlerInfo hdi)
        {
            this.Subscribe(hdi);
        }

        public void Subscribe(EventHandlerInfo hdi)
        {   
            var eventType = hdi.EventType;
            var handlerContainers = this.HandlerContainers;

            if (!handlerContainers.TryGetValue(eventType, out var table))
            {
                // Command tables get six lists, one per handle type; other tables get a single
                // list that every subscription goes into.
                var handlers = new List<EventHandlerInfo>[this.IsCommand ? 6 : 1];
                for (var i = 0; i < handlers.Length; i++)
                {
                    handlers[i] = new List<EventHandlerInfo>();
                }

                table = new EventHandlerContainer() { Handlers = handlers };
                handlerContainers[eventType] = table;
            }

            // The handler is added without a duplicate check, so subscribing the same info twice
            // lists it twice.
            var h = table[hdi.HandleType];
            h.Add(hdi);

            // Pulls handlers already subscribed to ancestor types into this slot, so a handler for
            // BaseEvent also appears in a DerivedEvent list created later; handlers added to a
            // base type after the derived list exists are not pushed down here, which is left to
            // InitEventHandler.
            AddSubType(eventType, hdi.HandleType, h, handlerContainers);
        }

        /// <summary>
        /// Removes the handler whose stored delegate is the same object as eventHandler; a
        /// different delegate instance for the same method does not match, and an event type with
        /// no container is ignored.
        /// </summary>
        public void Unsubscribe<TEvent>(Action<TEvent> eventHandler)
        {
            var eventType = TypeTable<TEvent>.Type;
            var handlerContainers = this.HandlerContainers;

            if (!handlerContainers.TryGetValue(eventType, out var table))
                return;

            // can not remove EventHandlerContainer from table
            var handlers = table.Handlers;
            foreach (var subHandlers in handlers)
            {
                if (subHandlers == null || subHandlers.Count == 0)
                    continue;

                // Only the first matching entry in each slot is removed.
                var index = subHandlers.FindIndex(x => (object)x.HandlerDelegate == (object)eventHandler);
                if (index != -1)
                {
                    var item = subHandlers[index];

                    subHandlers.RemoveAt(index);
                    // Also drops the item from the containers of types derived from eventType,
                    // where Subscribe or InitEventHandler may have copied it.
                    foreach (var pair in handlerContainers)
                    {
                        if (pair.Key != eventType && IsChild(pair.Key, eventType))
                            pair.Value?[item.HandleType]?.Remove(item);
                    }
                    if (handlerContainers.Count > 0)
                    {
                        RemoveSubType(eventType, item.HandleType, subHandlers, handlerContainers);
                    }
                }
            }
        }

        internal EventHandlerContainer InitEventHandler<TEvent>()
        {
            return InitEventHandler(TypeTable<TEvent>.Type);
        }

        /// <summary>
        /// Returns null when nothing was ever subscribed for eventType; otherwise fills each slot
        /// with the handlers of ancestor types and returns the container, skipping that work when
        /// Inited is already true.
        /// </summary>
        internal EventHandlerContainer InitEventHandler(Type eventType)
        {
            var handlerTable = HandlerContainers;
            if (!handlerTable.TryGetValue(eventType, out EventHandlerContainer table))
            {
                return null;
            }

            if (table.Inited)
            {
                return table;
            }

            // Legacy is merged for every table; the other five slots exist only when IsCommand is
            // true, so they are merged only then.
            AddSubType(eventType, CommandHandleType.Legacy, table, handlerTable);

            if (this.IsCommand)
            {
                AddSubType(eventType, CommandHandleType.OnBegin, table, handlerTable);
                AddSubType(eventType, CommandHandleType.Process, table, handlerTable);
                AddSubType(eventType, CommandHandleType.OnFail, table, handlerTable);
                AddSubType(eventType, CommandHandleType.OnDone, table, handlerTable);
                AddSubType(eventType, CommandHandleType.OnEnd, table, handlerTable);
            }

            handlerTable[eventType] = table;
            return table;
        }

        /// <summary>
        /// Picks the list for handlerType from the container and merges into it.
        /// </summary>
        static void AddSubType(Type eventType, CommandHandleType handlerType, EventHandlerContainer container, System.Collections.Concurrent.ConcurrentDictionary<Type, EventHandlerContainer> handlerTables)
        {
            var handlers = container[handlerType];
            AddSubType(eventType, handlerType, handlers, handlerTables);
        }

        /// <summary>
        /// Appends to handlers every entry in the handlerType slot of any other registered type
        /// that eventType counts as a child of, skipping entries that are already present.
        /// </summary>
        static void AddSubType(Type eventType, CommandHandleType handlerType, List<EventHandlerInfo> handlers, System.Collections.Concurrent.ConcurrentDictionary<Type, EventHandlerContainer> table)
        {
            var handlerTables = table;
            // With fewer than two event types registered there is no other type to inherit
            // handlers from.
            if (handlerTables.Count < 2)
                return;

            foreach (var item in handlerTables)
            {
                var handlerEventType = item.Key;
                if (handlerEventType == eventType) continue;

                if (IsChild(eventType, handlerEventType))
                {
                    var subhandlers = item.Value?[handlerType];
                    if (subhandlers != null && subhandlers.Count > 0)
                    {
                        for (var i = 0; i < subhandlers.Count; i++)
                        {
                            var hdi = subhandlers[i];
                            // EventHandlerInfo does not override Equals, so this duplicate check
                            // compares references.
                            if (!handlers.Contains(hdi))
                            {
                                handlers.Add(hdi);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from handlers every entry found in the handlerType slot of any container whose
        /// type eventType counts as a child of.
        /// </summary>
        static void RemoveSubType(Type eventType, CommandHandleType handlerType, List<EventHandlerInfo> handlers, System.Collections.Concurrent.ConcurrentDictionary<Type, EventHandlerContainer> eventHandlerTables)
        {
            var handlerTables = eventHandlerTables;
            if (handlerTables.Count <= 1)
                return;

            foreach (var item in handlerTables)
            {
                var handlerEventType = item.Key;
                if (handlerEventType == eventType) continue;

                if (IsChild(eventType, handlerEventType))
                {
                    if (handlerTables.TryGetValue(handlerEventType, out var subHandlerTable))
                    {
                        var subhandlers = subHandlerTable[handlerType];

                        if (subhandlers == null || subhandlers.Count == 0)
                            continue;

                        for (var i = 0; i < subhandlers.Count; i++)
                        {
                            var hdi = subhandlers[i];

                            handlers.Remove(hdi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether eventType derives from handlerEventType. When
        /// EventSourcingUtility.IsGenericDef reports the handler type and it is a class, the base
        /// chain of eventType is walked and the first generic ancestor whose definition is
        /// assignable to the handler's definition returns true, so Derived : Base&lt;int&gt;
        /// matches Base&lt;&gt;; a non-class type in that branch yields false. Other types fall
        /// back to IsAssignableFrom.
        /// </summary>
        static bool IsChild(Type eventType, Type handlerEventType)
        {
            if (EventSourcingUtility.IsGenericDef(handlerEventType))
            {
                if (handlerEventType.IsClass)
                {
                    // Reduces a closed handler type such as Base<string> to its definition Base<>.
                    var handlerGenericType = handlerEventType.IsGenericTypeDefinition ? handlerEventType : handlerEventType.GetGenericTypeDefinition();
                    var parentType = eventType;
                    do
                    {
                        if (parentType.IsGenericType)
                        {
                            var parentGenericType = parentType.GetGenericTypeDefinition();
                            if (handlerGenericType.IsAssignableFrom(parentGenericType))
                            {
                                var parentGenericParams = parentGenericType.GetGenericArguments();
                                var handlerGenericParams = handlerGenericType.GetGenericArguments();

                                if (parentGenericParams.Length >= handlerGenericParams.Length)
                                {
                                    for (int i = 0; i < handlerGenericParams.Length; i++)
                                    {
                                        var parentBound = parentGenericParams[i].BaseType;
                                        var handlerBound = handlerGenericParams[i].BaseType;
                                        parentBound.IsAssignableFrom(handlerBound);
                                    }
                                }

                                return true;
                            }
                        }

                        parentType = parentType.BaseType;
                    }
                    while (parentType != null);
                }
            }
            else if (handlerEventType.IsAssignableFrom(eventType))
            {
                return true;
            }

            return false;
        }
    }

}
