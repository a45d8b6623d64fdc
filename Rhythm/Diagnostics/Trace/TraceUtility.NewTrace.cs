/*
 * Creates event and object traces, and gathers the errors, warnings and debugging entries of a
 * trace and its direct children. The aggregation visits the trace itself, then each entry in
 * Childs; grandchildren are not visited.
 */
using Rhythm.EventSourcing;
using System;
using System.Collections.Generic;

namespace Rhythm.Diagnostics.Trace
{
    public static class TraceUtility
    {
        public static EventTrace<TEvent> NewEventTrace<TEvent>(TEvent eventObj, IContext context, EventBusBase eventBus)
            where TEvent : IEvent
        {
            return new EventTrace<TEvent>(eventObj, context, eventBus);
        }

        public static ObjectTrace<TTarget> NewObjectTrace<TTarget>(TTarget target, IContext context, EventBusBase eventBus)
        {
            return new ObjectTrace<TTarget>(target, context, eventBus);
        }

        public static ObjectTrace<TTarget> NewObjectTrace<TTarget>(TTarget target)
        {
            // The null argument selects the string overload, so the trace has no default category.
            return NewObjectTrace(target, null);
        }

        public static ObjectTrace<TTarget> NewObjectTrace<TTarget>(TTarget target, string defaultCategory)
        {
            // The trace is created without a context or event bus.
            return new ObjectTrace<TTarget>(target, null, null) { DefaultCategory = defaultCategory };
        }

        public static string NewTraceId(Type eventType)
        {
            // The id is the type's short name, a dot, and the new Guid as 32 hex digits without
            // hyphens.
            return eventType.Name + "." + Guid.NewGuid().ToString("N");
        }

        public static TraceObject GetTraceAllInfo(ITrace trace)
        {
            // The aggregate's id is the source trace id with an "Aggregate." prefix.
            var outputItem = new TraceObject("Aggregate." + trace.TraceObject.TraceId, null, 0);

            var currentList = trace;
            DoGetTraceAllInfo(currentList, outputItem);
            if (currentList.Childs != null)
            {
                foreach (var item in currentList.Childs)
                {
                    DoGetTraceAllInfo(item, outputItem);
                }
            }
            return outputItem;
        }

        private static void DoGetTraceAllInfo(ITrace trace, TraceObject to)
        {
            // A null or empty list is skipped, and items are appended in their original order.
            void AddItems(IList<TraceInfo> traceInfos, TraceCollection traceCollection)
            {
                if (traceInfos != null && traceInfos.Count > 0)
                {
                    for (int i = 0; i < traceInfos.Count; i++)
                    {
                        traceCollection.Add(traceInfos[i]);
                    }
                }
            }
            AddItems(trace.TraceObject.Errors?.Items, to.Errors);
            AddItems(trace.TraceObject.Warnings?.Items, to.Warnings);
            AddItems(trace.TraceObject.Debuggings?.Items, to.Debuggings);
        }

        /// <summary>
        /// Returns errors only, as a flat list: the trace's own errors first, then each child's in
        /// Childs order.
        /// </summary>
        public static List<TraceInfo> GetTraceErrors(ITrace trace)
        {
            var outputItem = new List<TraceInfo>();

            var currentList = trace;
            DoGetTraceErrors(currentList, outputItem);
            if (currentList.Childs != null)
            {
                foreach (var item in currentList.Childs)
                {
                    DoGetTraceErrors(item, outputItem);
                }
            }
            return outputItem;
        }

        private static void DoGetTraceErrors(ITrace trace, List<TraceInfo> list)
        {
            var errorList = trace.TraceObject.Errors?.Items;
            if (errorList != null && errorList.Count > 0)
            {
                list.AddRange(errorList);
            }
        }
    }
}
