/*
 * Starts traces for a component's initialization, with IoC.Default or a given dependency manager,
 * or for the start of a component's lifecycle. Each returned trace is ended by disposing it, as
 * StartupBase does with a using block around BeginInit.
 */
using Rhythm.Depedency;
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;

namespace Rhythm.Startup
{
	public static class EventTraceInitExtensions1
	{
		public static EventTrace<InitComponent<TComponent>> BeginInit<TComponent>(this ITraceFactory factory, TComponent component)
		{
			return factory.BeginTrace<InitComponent<TComponent>>(new InitComponent<TComponent>(component, IoC.Default));
		}

		public static EventTrace<InitComponent<TComponent>> BeginInit<TComponent>(this ITraceFactory context, TComponent component, IDependencyManager<object> dependency)
		{
			return context.BeginTrace<InitComponent<TComponent>>(new InitComponent<TComponent>(component, dependency));
		}

		public static EventTrace<BeginLifecycle<T>> BeginLifecycle<T>(this ITraceFactory context, T component)
		{
			return context.BeginTrace<BeginLifecycle<T>>(new BeginLifecycle<T>
			{
				Component = component
			});
		}
	}
}
