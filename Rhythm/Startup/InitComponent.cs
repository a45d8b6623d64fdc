/*
 * Event raised when a component is initialized, holding the component, an optional StartupArgument
 * and a dependency manager that becomes IoC.Default whenever null is passed. Input is set only
 * through its property, as EventTraceInitExtensions2 does, and Message names the component type.
 */
using Rhythm.Depedency;
using Newtonsoft.Json;
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;
using Rhythm.Data;

namespace Rhythm.Startup
{
	public class InitComponent<TComponent> : Event, IInitComponentEvent<TComponent>
	{
		/// <summary>
		/// Uses Ioc.Default as dependency.
		/// </summary>
        public InitComponent(IDependencyManager<object> ioc=null)
		{
			DependencyManager = (ioc ?? IoC.Default);
		}
        public InitComponent(TComponent obj) : this(obj, null)
		{
		}
        public InitComponent(TComponent obj, IDependencyManager<object> ioc=null)
		{
			Component = obj;
			DependencyManager=(ioc??IoC.Default);
		}

		public StartupArgument Input
		{
			get;
			set;
		}

		public TComponent Component
		{
			get;
			private set;
		}

		public IDependencyManager<object> DependencyManager
		{
			get; private set;
		}

		public override string Message
		{
			get
			{
				return "Init " + typeof(TComponent).FullName;
			}
		}
	}
}
