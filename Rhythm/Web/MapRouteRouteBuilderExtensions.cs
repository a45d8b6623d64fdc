/*
 * Adds ModuleRouter routes to a route builder through overloads that each fill the next argument
 * with null. The full overload wraps defaults, constraints and data tokens in RouteValueDictionary
 * objects and resolves the inline constraint resolver from the builder's services. It passes the
 * builder's default handler as the target that the module route forwards matched requests to.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Rhythm.Modular;

namespace Rhythm.Web
{
    public static class MapRouteRouteBuilderExtensions
    {
        public static IRouteBuilder MapModuleRoute(
           this IRouteBuilder routeBuilder,
           string name,
           string template)
        {
            MapModuleRoute(routeBuilder, name, template, defaults: null);
            return routeBuilder;
        }

        public static IRouteBuilder MapModuleRoute(
            this IRouteBuilder routeBuilder,
            string name,
            string template,
            object defaults)
        {
            return MapModuleRoute(routeBuilder, name, template, defaults, constraints: null);
        }

        public static IRouteBuilder MapModuleRoute(
            this IRouteBuilder routeBuilder,
            string name,
            string template,
            object defaults,
            object constraints)
        {
            return routeBuilder.MapModuleRoute(name, template, defaults, constraints, dataTokens: null);
        }

        public static IRouteBuilder MapModuleRoute(
            this IRouteBuilder routeBuilder,
            string name,
            string template,
            object defaults,
            object constraints,
            object dataTokens)
        {
            var defaultHandler = routeBuilder.DefaultHandler;
            // GetRequiredService throws when no IInlineConstraintResolver is registered.
            IInlineConstraintResolver inlineConstraintResolver = ServiceProviderServiceExtensions.GetRequiredService<IInlineConstraintResolver>(
                routeBuilder.ServiceProvider);

            // ModuleRouter throws ArgumentNullException when DefaultHandler is null, so the
            // handler must be set before mapping. A RouteValueDictionary built from a null object
            // is simply empty.
            routeBuilder.Routes.Add(new ModuleRouter(
                routeBuilder.DefaultHandler,
                name,
                template,
                new RouteValueDictionary(defaults),
                new RouteValueDictionary(constraints),
                new RouteValueDictionary(dataTokens),
                inlineConstraintResolver));

            return routeBuilder;
        }
    }
}
