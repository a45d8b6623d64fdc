/*
 * Builds URLs for two named routes, Management and Portal. The action and controller names are
 * given as strings or derived through ActionUtility from a controller-type expression. Every
 * Management overload ends in ManagementRouteUrl, while the Portal overloads call RouteUrl
 * directly.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using System;
using System.Linq.Expressions;

namespace Rhythm.Web
{
    public static class UrlHelperExtensions
    {
        public static string ManagementHomeAction(this UrlHelper url)
        {
            return url.ManagementAction("Index", "Home", null);
        }

        public static string ManagementUserAction(this UrlHelper url, string action)
        {
            return url.ManagementAction(action, "User", null);
        }

        public static string ManagementAction<T>(this UrlHelper url, Expression<Func<T, object>> expression) where T : ControllerBase
        {
            return url.ManagementAction(ActionUtility.GetActionName(expression), ActionUtility.GetControllerName<T>(), null);
        }

        public static string ManagementAction<T>(this UrlHelper url, Expression<Action<T>> expression) where T : ControllerBase
        {
            return url.ManagementAction(ActionUtility.GetActionName(expression), ActionUtility.GetControllerName<T>(), null);
        }

        public static string ManagementAction(this UrlHelper url, string action)
        {
            // Only the action is given, so routing decides the controller, drawing on the current
            // request's values where the route permits it.
            return url.ManagementRouteUrl(new RouteValueDictionary() { { "action", action } });
        }

        public static string ManagementAction(this UrlHelper url, string action, string controller, object routeValues = null)
        {
            // A null routeValues gives an empty dictionary. routeValues must not contain a
            // controller or action member, because the initializer adds both with Add, which
            // throws on an existing key.
            return url.ManagementRouteUrl(new RouteValueDictionary(routeValues) { { "controller", controller }, { "action", action } });
        }

        public static string ManagementRouteUrl(this UrlHelper url, RouteValueDictionary routeValues)
        {
            // Returns null when the Management route cannot produce a URL from these values.
            return url.RouteUrl("Management", routeValues);
        }

        public static string PortalHomeAction(this UrlHelper url)
        {
            return url.PortalAction("Index", "Home");
        }


        public static string PortalAction<T>(this UrlHelper url, Expression<Func<T, object>> expression) where T : ControllerBase
        {
            return url.PortalAction(ActionUtility.GetActionName(expression), ActionUtility.GetControllerName<T>());
        }

        public static string PortalAction(this UrlHelper url, string action)
        {
            // Like ManagementAction(string), this passes only the action and leaves the controller
            // to routing.
            return url.RouteUrl("Portal", new RouteValueDictionary()
            {
                { "action", action }
            });
        }

        public static string PortalAction(this UrlHelper url, string action, string controller)
        {
            return url.RouteUrl("Portal", new RouteValueDictionary()
            {
                { "controller", controller },
                { "action", action }
            });
        }

        public static string PortalAction(this UrlHelper url, string action, string controller, object routeValues)
        {
            // Follows the same rule as ManagementAction: routeValues must not already carry
            // controller or action.
            return url.RouteUrl("Portal", new RouteValueDictionary(routeValues)
            {
                { "controller", controller },
                { "action", action }
            });
        }
    }
}
