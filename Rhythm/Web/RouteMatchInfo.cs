/*
 * Describes which area, controller and action a route resolved to, plus an optional bag of extra
 * items.
 */
using Microsoft.AspNetCore.Routing;
using System.Collections.Generic;

namespace Rhythm.Web
{
    public class RouteMatchInfo
    {
        public string AreaName { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public Dictionary<string, object> Items { get; set; }

        public static RouteMatchInfo GetDefaultMatch(RouteData routeData)
        {
            // A missing or non-string value becomes null through the as casts. The area comes from
            // DataTokens rather than Values, and Items is left unset.
            var action = routeData.Values["action"] as string;
            var controller = routeData.Values["controller"] as string;
            var area = routeData.DataTokens["area"] as string;
            return new RouteMatchInfo()
            {
                AreaName = area,
                ControllerName = controller,
                ActionName = action
            };
        }
    }
}
