using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Rhythm.Web
{
    /// <summary>
    /// Gives each request its own WorkContext, kept in the request's features as its IContext
    /// (read back by HttpContext.WorkContext()), and disposes it when the rest of the pipeline has
    /// run, whether or not it threw.
    /// </summary>
    public class WorkContextLifecycleMiddleware
    {
        private readonly RequestDelegate next;

        public WorkContextLifecycleMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext httpContext)
        {
            using (var wc = WorkContext.Create())
            {
                wc.HttpContext = httpContext;
                httpContext.Features.Set<IContext>(wc);
                await next(httpContext);
            }
        }
    }
}
