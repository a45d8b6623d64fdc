/*
 * Starts an init trace for a component whose event also carries the StartupArgument as Input, so
 * handlers can reach the service collection and configuration.
 */
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;
using Rhythm.EventSourcing;

namespace Rhythm.Startup
{
	public static class EventTraceInitExtensions2
	{
		public static EventTrace<InitComponent<TComponent>> BeginInit<TComponent>(this ITraceFactory context, TComponent component, IoC depedency, StartupArgument serviceCollection)
		{
			return context.BeginTrace<InitComponent<TComponent>>(new InitComponent<TComponent>(component, depedency)
			{
				Input = serviceCollection
			});
		}
	}
}
