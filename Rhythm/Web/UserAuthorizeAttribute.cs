/*
 * Requires an authenticated principal before an action runs, unless the action method carries
 * AllowAnonymous. The principal is read from the request's work context. When it is missing or
 * unauthenticated, AJAX requests get a 401 ApiActionResult and other requests are redirected to
 * the sign-in URL, which carries the message and the return path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Rhythm.Data;
using Rhythm.Security.AccessControl;
using System;
using System.Linq;
using System.Security.Principal;

namespace Rhythm.Web
{
    public class UserAuthorizeAttribute : ActionFilterAttribute
    {
        public String SignInUrl { get; set; }
        public string UnauthorizedMessage { get; set; }
        public string StatusDescription { get; set; }

        public UserAuthorizeAttribute(String loginUrl) { SignInUrl = loginUrl; }


        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }
        
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.ActionDescriptor is ControllerActionDescriptor desc)
            {
                // Only the method's attributes are checked, using an exact type match, so
                // AllowAnonymous on the controller class, or a subclass of AllowAnonymous, does
                // not skip the check.
                if (desc.MethodInfo.GetCustomAttributes(true).Any(a => a.GetType() == typeof(AllowAnonymousAttribute)))
                {
                    return;
                }
            }

            if (Authorize(filterContext) == null)
            {
                HandleUnauthorizedRequest(filterContext);
            }
        }






        /// <summary>
        /// Overridable: returning null means unauthorized, and any non-null principal lets the
        /// action run.
        /// </summary>
        protected virtual IPrincipal Authorize(ActionExecutingContext filterContext)
        {
            IPrincipal user = filterContext.HttpContext.WorkContext().GetIgnoreNull<IPrincipal>();
            if (user == null || !user.Identity.IsAuthenticated)
                return null;

            return user;
        }

        protected void HandleUnauthorizedRequest(ActionExecutingContext filterContext)
        {
            string unauthorizedMessage = this.UnauthorizedMessage ?? "您需要登录后才能执行此操作";

            var request = filterContext.HttpContext.Request;
            string url = SignInUrl.MapToWebPath();
            // Example: /Account/Login becomes
            // /Account/Login?UnauthorizedMessage=...&returnUrl=/orders, and a sign-in URL that
            // already has a query gets & instead of ?. Only the path, not the request's query
            // string, is passed as returnUrl.
            string signInUrl = url + (url.IndexOf('?') == -1 ? "?" : "&") + "UnauthorizedMessage=" + System.Net.WebUtility.UrlEncode(unauthorizedMessage) + "&returnUrl=" + request.Path;

            if (request.IsAjaxRequest())
            {

                // The sign-in URL is sent as the redirect URL, and the message and URL are
                // repeated as separate items.
                filterContext.Result = new ApiActionResult()
                    .Fail(unauthorizedMessage)
                    .StatusCode(System.Net.HttpStatusCode.Unauthorized)
                    .RedirectUrl(signInUrl)

                    // 兼容
                    .Item("signInUrl", signInUrl)
                    .Item("statusDescription", unauthorizedMessage);

                return;
            }


            filterContext.Result = new RedirectResult(signInUrl);

        }
    }
}
