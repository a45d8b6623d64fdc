/*
 * Traces the registration of a component set, holding the registration and a dependency manager
 * that falls back to IoC.Default when none is given. The parameterless constructor leaves
 * Registration at its default, and Message names the registration type.
 */
using Rhythm.Depedency;
using Newtonsoft.Json;
using Rhythm.Diagnostics.Trace;

namespace Rhythm.Startup
{
	public class ComponentRegistrationEvent<TRegistration> : Event
	{
        public ComponentRegistrationEvent(IDependencyManager<object> ioc = null)
        {
            DependencyManager = (ioc ?? IoC.Default);
        }
        
		public ComponentRegistrationEvent(TRegistration obj, IDependencyManager<object> ioc = null)
		{
			this.Registration = obj;
            this.DependencyManager=(ioc??IoC.Default);
		}

		public TRegistration Registration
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
				return "Registration " + typeof(TRegistration).FullName;
			}
		}
	}
}
