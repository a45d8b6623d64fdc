/*
 * Guards actions with a set of required operations. The constructor checks that each given type
 * implements IOperation. On first use, the filter creates one instance of each type and keeps them
 * on the attribute. On each request, every operation is checked through the controller's HasAuth.
 * The first failure replaces the action's result with a 403 JSON failure for AJAX requests, or
 * with the area's Unauthorized view otherwise. Setting Disabled skips the check entirely.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Rhythm.Security.AccessControl;
using Rhythm.Web;
using System;

namespace Rhythm.Security.AccessControl
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class FeatureAuthAttribute
        : ActionFilterAttribute, IActionFilter
    {
        Type[] operationTypes;

        public FeatureAuthAttribute(params Type[] operationTypes)
        {
            this.operationTypes = operationTypes;


            if (operationTypes == null)
            {
                throw new ArgumentNullException(nameof(operationTypes));
            }
            for (int i = 0; i < operationTypes.Length; i++)
            {
                // Each type must be assignable to IOperation. It also needs a public parameterless
                // constructor, because OnActionExecuting creates it with Activator.CreateInstance.
                if (!TypeTable<IOperation>.Type.IsAssignableFrom(operationTypes[i]))
                {
                    throw new ArgumentException($"传入的 operationType 应为 '{TypeTable<IOperation>.Type.FullName}' 的子类", "operationType");
                }
            }
        }

        /// <summary>
        /// Filled on the first OnActionExecuting call and reused on later calls to this attribute
        /// instance.
        /// </summary>
        IOperation[] operations;

        public bool Disabled { get; set; }

        /// <summary>
        /// Lets the action run only when the controller's user has every operation; answers with
        /// the first one missing. A controller that is not a FoundationControllerBase has no user
        /// to check, so it is refused.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (Disabled)
            {
                return;
            }

            var ops = operations;
            if (ops == null)
            {
                ops = new IOperation[operationTypes.Length];
                for (int i = 0; i < ops.Length; i++)
                {
                    ops[i] = (IOperation)Activator.CreateInstance(operationTypes[i]);
                }
                operations = ops;
            }

            var controller = filterContext.Controller as FoundationControllerBase;
            for (int i = 0; i < ops.Length; i++)
            {
                // An empty type list lets every request through, even on controllers that are not
                // a FoundationControllerBase.
                if (controller == null || !controller.HasAuth(ops[i]))
                {
                    ResponseUnAuthorization(filterContext.HttpContext, filterContext, ops[i]);
                    return;
                }
            }
        }

        static void ResponseUnAuthorization(HttpContext httpContext, ActionExecutingContext filterContext, IOperation operation)
        {
            if (httpContext.Request.IsAjaxRequest())
            {
                // AJAX callers get an ApiActionResult failure with status 403 instead of an HTML
                // page.
                filterContext.Result = (new ApiActionResult())
                     .Fail("您没有执行当前操作所需的权限")
                     .StatusCode(System.Net.HttpStatusCode.Forbidden);
                return;
            }


            // The view path is built from the route's area name, so each area needs its own
            // Unauthorized.cshtml in that folder.
            filterContext.Result = new ViewResult()
            {
                ViewName = $"~/Modules/Rhythm.Security.Web/Web/{filterContext.RouteData.GetAreaName()}/View/Unauthorized.cshtml"
            };
        }



        public void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }
    }
}
