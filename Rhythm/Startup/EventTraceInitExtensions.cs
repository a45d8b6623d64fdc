/*
 * Runs a component aggregate registration inside a trace. The aggregate is built, an optional
 * handler sees each result, and that result's queued actions run. An optional second handler then
 * turns the whole result dictionary into the return value.
 */
using System;
using Rhythm.Depedency;
using Newtonsoft.Json;
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;
using Rhythm.Data;
using Rhythm.Startup;

namespace Rhythm.Startup
{
	public static class EventTraceInitExtensions
	{
		public static IEventTrace BeginRegistration<T>(this ITraceFactory context, ComponentAggregateRegistration<T> reg, IoC dependency)
		{
			var evt = new ComponentRegistrationEvent<ComponentAggregateRegistration<T>>(reg, dependency);
			return context.BeginTrace(evt);
		}

		public static void ExecuteRegistration<TComponent>(this ITraceFactory context, ComponentAggregateRegistration<TComponent> aggregate, IoC dependency)
		{
			// These overloads use int as an unused result type, so they return nothing.
			ExecuteRegistration<TComponent, int>(context, aggregate, dependency, null);
		}

		public static void ExecuteRegistration<TComponent>(this ITraceFactory context, ComponentAggregateRegistration<TComponent> aggregate, IoC dependency, Action<RegistrationResult<TComponent>> handler)
		{
			ExecuteRegistration<TComponent, int>(context, aggregate, dependency, handler);
		}

		public static TResult ExecuteRegistration<TComponent, TResult>(this ITraceFactory context, ComponentAggregateRegistration<TComponent> aggregate, IoC dependency, Action<RegistrationResult<TComponent>> handler, Func<System.Collections.Generic.Dictionary<string, RegistrationResult<TComponent>>, TResult> handler2 = null)
		{
			TResult result = default(TResult);

			using (context.BeginRegistration<TComponent>(aggregate, dependency))
			{
				var dict=aggregate.Build();
				foreach (var item in dict.Values)
				{
					if (handler != null)
					{
						handler(item);
					}
					RunActions(item.Instance, item);
				}
				if (handler2 != null)
				{
					result = handler2(dict);
				}
			}

			// The aggregate is built again once the registration trace has been disposed, and each
			// result's actions run outside the trace.
			foreach (var item in aggregate.Build().Values)
			{
				RunActions(item.Instance, item);
			}

			return result;

		}

		internal static void RunActions<T>(T instance, RegistrationResult<T> registration, bool clear = true)
		{
			// Each action runs on the instance in list order, then the list is cleared so a second
			// RunActions on the same result does not repeat it. Assemblies is cleared too, and a
			// null or empty action list is skipped.
			var actions = registration.Actions;
			if (actions != null && actions.Count > 0)
			{
				for (int i = 0; i < actions.Count; i++)
				{
					actions[i].Invoke(instance);
				}
				actions.Clear();
			}

			if (registration.Assemblies != null)
			{
				registration.Assemblies.Clear();
			}
		}
	}
}
