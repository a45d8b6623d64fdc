/*
 * Adds WorkContextLifecycleMiddleware to the pipeline. Middleware registered before it runs
 * without a per-request WorkContext in the request features.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Rhythm.Utils;

namespace Rhythm.Web
{
    public static class WorkContextLifecycleMiddlewareExtensions
    {
        public static IApplicationBuilder UseWorkContextLifecycleMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<WorkContextLifecycleMiddleware>();
        }
    }
}
