/*
 * Resolves the current user for an HTTP request and mirrors the result into HttpContext.User. The
 * user is looked up through the membership service using an identity name taken from the request,
 * with the anonymous User as the fallback. The result is wrapped in a ClaimsPrincipal, and setting
 * a value replaces HttpContext.User in the same way.
 */
using Microsoft.AspNetCore.Http;
using Rhythm.Startup;
using System;
using System.Security.Claims;
using System.Security.Principal;

namespace Rhythm
{
    public class UserLazyValue<T> : LazyValueBase<T> where T : IPrincipal
    {
        IMembershipService membershipService;
        Lazy<User> anonymousProvider;

        public UserLazyValue(IContext context, IMembershipService membershipService, Lazy<User> anonymousProvider) : base(context)
        {
            this.membershipService = membershipService;
            this.anonymousProvider = anonymousProvider;
        }


        protected override void OnSetValue(T value)
        {
            var httpContext = context.HttpContext;
            // Outside an HTTP request there is no request principal to update.
            if (httpContext != null)
                httpContext.User = new ClaimsPrincipal(value);
        }

        protected override bool TryGetValue(out T value)
        {
            var httpContext = context.HttpContext;
            if (httpContext == null)
            {
                value = default(T);
                return false;
            }

            // 系统未初始化匿名用户，HTTP请求也不产生登录用户
            if (!ApplicationStartup.Status.IsStarted)
            {
                // Before startup completes, the anonymous user is attached to the request but
                // false is returned, signalling that no value was resolved.
                value = (T)(object)User.Anonymous;
                httpContext.User = new ClaimsPrincipal(value);
                return false;
            }

            // The casts pass through object because T is only known to implement IPrincipal. They
            // succeed for User and IPrincipal, which are the types the factory creates.
            value = (T)(object)(GetValue(httpContext, membershipService) ?? User.Anonymous);

            httpContext.User = new ClaimsPrincipal(value);
            return true;
        }
        /// <summary>
        /// Looks a user up only when HttpContext.User carries no authenticated identity; once an
        /// authenticated principal is attached, null is returned.
        /// </summary>
        internal static User GetValue(HttpContext context, IMembershipService membershipService)
        {
            // The name is taken from GetIdentityName, or else from GetIdentityNameByBody. A null
            // or empty name returns before the membership service is called, and TryGetValue then
            // uses User.Anonymous.
            if (context.User?.Identity?.IsAuthenticated != true)
            {
                var identityName = GetIdentityName(context) ?? GetIdentityNameByBody(context);
                if (string.IsNullOrEmpty(identityName))
                    return null;

                return membershipService.GetUserById(identityName);
            }
            return null;
        }

        internal static string GetIdentityName(HttpContext context)
        {
            return null;
        }
        static string GetIdentityNameByBody(HttpContext context)
        {
            return null;
        }


        static string GetIdentity(string identityName)
        {
            if (identityName == null || identityName.Length == 0)
            {
                return null;
            }
            string[] p = identityName.Split('%');
            return p[0];
        }
    }
}
