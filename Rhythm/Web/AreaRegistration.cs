using System.Collections.Generic;

namespace Rhythm.Web
{
	/// <summary>
	/// One area of the application: its name, route defaults and constraints, and the routes it
	/// maps. AreaCollection calls Initialize, then RegisterArea, with the area's context.
	/// </summary>
	public abstract class AreaRegistration
	{
		public abstract string AreaName { get; set; }

		public abstract string[] Namespaces { get; }

		public abstract IDictionary<string, object> Defaults { get; }

		public abstract IDictionary<string, object> Constraints { get; }

		public abstract AreaRegistrationContext Context { get; }

		public abstract void Initialize(AreaRegistrationContext context);

		public abstract void RegisterArea(AreaRegistrationContext context);

		public abstract void MapRoute(string name, string url);

		public abstract void MapRoute(string name, string url, IDictionary<string, object> defaults);

		public abstract void MapRoute(string name, string url, IDictionary<string, object> defaults, IDictionary<string, object> constraints);

		public abstract void MapRoute(string name, string url, IDictionary<string, object> defaults, IDictionary<string, object> constraints, string[] namespaces);
	}
}
