/*
 * Binds an area name to a route builder and maps routes tagged with that area through
 * MapModuleRoute.
 */
using Microsoft.AspNetCore.Routing;
using System.Collections.Generic;

namespace Rhythm.Web
{
	public class AreaRegistrationContext
	{
		private object areaName;

		private IRouteBuilder routes;

		public AreaRegistrationContext(object areaName, IRouteBuilder routes)
		{
			this.areaName = areaName;
			this.routes = routes;
		}

		public void MapRoute(string name, string url, IDictionary<string, object> defaults, IDictionary<string, object> constraints,string[] namespaces)
		{
			if(defaults==null)
			{
				defaults = new Dictionary<string, object>();
			}
			// This overwrites any area value the caller supplied. The namespaces argument is not
			// passed on to MapModuleRoute.
			defaults["area"] = areaName;
			routes.MapModuleRoute(name, url, defaults, constraints);
		}
	}
}
