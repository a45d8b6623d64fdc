using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rhythm.Modular
{
    public class ModuleRouter : RouteBase
    {
        /// <summary>
        /// Must be assigned before the first request is routed, because OnRouteMatched calls it
        /// without a null check.
        /// </summary>
        public static ModuleControllerFactory controllerFactory;

        private readonly IRouter target;

        public ModuleRouter(
            IRouter target,
            string routeName,
            string routeTemplate,
            RouteValueDictionary defaults,
            IDictionary<string, object> constraints,
            RouteValueDictionary dataTokens,
            IInlineConstraintResolver inlineConstraintResolver)
        : base(routeTemplate, routeName, inlineConstraintResolver, defaults, constraints, dataTokens)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            this.target = target;
        }
        protected override Task OnRouteMatched(RouteContext context)
        {
            var type = controllerFactory.GetControllerType(context);
            // When no controller of the route's area matches, the route does not handle the
            // request.
            if (type == null)
            {
                return Task.CompletedTask;
            }

            var old = context.RouteData;

            string moduleName = type.Assembly.GetName().Name;

            old.Values["module"] = moduleName;
            // These writes go into the original values, so they stay after the finally block puts
            // the old route data back. For example, module "Shop" and area "Admin" become
            // "Shop/Web/Admin/View".
            old.Values["area"] = string.Format("{0}/Web/{1}/View", moduleName, old.Values["area"]);

            var newRouteData = new RouteData(old);
            newRouteData.Routers.Add(target);
            // MVC selects only the actions of this type (ModuleControllerActionConstraint).
            newRouteData.DataTokens[ModuleControllerActionConstraint.ControllerTypeKey] = type;

            try
            {
                context.RouteData = newRouteData;
                return target.RouteAsync(context);
            }
            finally
            {
                context.RouteData = old;
            }


        }

        protected override VirtualPathData OnVirtualPathGenerated(VirtualPathContext context)
        {
            // As in Route: the target may generate the path; when it returns null (MvcRouteHandler
            // does), RouteBase builds it from this route's template and the supplied values.
            return target.GetVirtualPath(context);
        }
    }
}
