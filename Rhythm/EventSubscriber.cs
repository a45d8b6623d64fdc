/*
 * Waits until each registered event condition has been met, then runs one callback. Each If call
 * queues a subscription to EventBus.Default. Start runs those subscriptions, passing each its
 * queue position as an index into a flag array. Each matching event stores itself by type and sets
 * its flag. When every flag is set, the callback runs, given the stored events that match its
 * parameter types.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Rhythm
{
    struct ActionWithParameter
    {
        public Delegate Callback { get; set; }
        public Type[] ParameterTypes { get; set; }
    }

    public class EventSubscriber
    {
        /// <summary>
        /// Keyed by type, and TryAdd keeps the first event of each type, so later ones never
        /// replace it and two conditions on one type share a slot.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> events = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// One entry per If call. Its position becomes that condition's index, but only for If
        /// calls made before Start.
        /// </summary>
        internal readonly List<Action<int>> startActions = new List<Action<int>>();

        internal ActionWithParameter? callback = null;
        internal bool isStarted = false;

        /// <summary>
        /// trueCount counts distinct conditions met, and list holds one flag per condition. Start
        /// allocates list.
        /// </summary>
        int trueCount = 0;
        bool[] list;

        public static EventSubscriber New()
        {
            return new EventSubscriber();
        }

        public EventSubscriber If<TEvent>()
        {
            startActions.Add((index) => EventBus.Default.Subscribe<TEvent>(e =>
            {
                events.TryAdd(typeof(TEvent), e);
                SetTrue(index);
            }));

            return this;
        }

        public EventSubscriber If<TEvent>(Func<TEvent, bool> predicate)
        {
            startActions.Add((index) => EventBus.Default.Subscribe<TEvent>(e =>
            {
                // Events that fail the predicate are neither stored nor counted.
                if (predicate(e))
                {
                    events.TryAdd(typeof(TEvent), e);
                    SetTrue(index);
                }
            }));

            return this;
        }

        void SetTrue(int index)
        {
            // Before Start nothing is subscribed. After Stop, events are still stored, but no flag
            // is set and the callback does not run.
            if (!isStarted)
            {
                return;
            }

            // Only a condition's first hit raises trueCount. With two conditions, an event for
            // index 0 gives 1, and the scan finds list[1] false and returns. An event for index 1
            // then gives 2, equal to list.Length, so the callback runs.
            if (!list[index])
            {
                trueCount++;
            }
            list[index] = true;

            if (trueCount != list.Length)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (!list[i])
                    {
                        return;
                    }
                }
            }

            // Read at fire time, so Then may come before or after Start. Once all flags are set,
            // each further matching event runs the callback again.
            var callback = this.callback;
            if (!callback.HasValue)
            {
                return;
            }

            var cb = callback.Value.Callback;
            if (cb is Action)
            {
                ((Action)cb)();
            }
            else
            {
                var paramTypes = callback.Value.ParameterTypes;
                var args = new object[paramTypes.Length];

                for (int i = 0; i < paramTypes.Length; i++)
                {
                    var t = paramTypes[i];
                    // Lookup is by exact type, so each Then parameter type must equal a type given
                    // to If.
                    if (!events.TryGetValue(t, out var e))
                    {
                        throw new InvalidOperationException($"can't find the subscribed event of type { t.FullName }, please check the Subscribe code");
                    }

                    args[i] = e;
                }

                cb.DynamicInvoke(args);
            }
        }

        public EventSubscriber Start()
        {
            this.isStarted = true;

            list = new bool[startActions.Count];

            for (int i = 0; i < startActions.Count; i++)
            {
                startActions[i](i);
            }

            return this;
        }

        /// <summary>
        /// Does not unsubscribe from EventBus.Default. It only makes SetTrue ignore events.
        /// </summary>
        public EventSubscriber Stop()
        {
            this.isStarted = false;
            return this;
        }

        /// <summary>
        /// Each Then overload replaces any earlier callback, so only one is kept.
        /// </summary>
        public EventSubscriber Then(Action callback)
        {
            this.callback = new ActionWithParameter { Callback = callback };
            return this;
        }

        public EventSubscriber Then<TEvent1>(Action<TEvent1> callback)
        {
            this.callback = new ActionWithParameter
            {
                Callback = callback,
                ParameterTypes = new Type[] { typeof(TEvent1) }
            };

            return this;
        }

        public EventSubscriber Then<TEvent1, TEvent2>(Action<TEvent1, TEvent2> callback)
        {
            this.callback = new ActionWithParameter
            {
                Callback = callback,
                ParameterTypes = new Type[] { typeof(TEvent1), typeof(TEvent2) }
            };

            return this;
        }

        public EventSubscriber Then<TEvent1, TEvent2, TEvent3>(Action<TEvent1, TEvent2, TEvent3> callback)
        {
            this.callback = new ActionWithParameter
            {
                Callback = callback,
                ParameterTypes = new Type[] { typeof(TEvent1), typeof(TEvent2), typeof(TEvent3) }
            };
            return this;
        }
    }
}
