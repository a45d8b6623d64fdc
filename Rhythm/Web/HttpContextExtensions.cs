using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace Rhythm.Web
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Forgets the exception the exception handler middleware recorded for this request, once
        /// the error has been answered here.
        /// </summary>
        public static void ClearError(this HttpContext context)
        {
            context.Features.Set<IExceptionHandlerPathFeature>(null);
            context.Features.Set<IExceptionHandlerFeature>(null);
        }
    }
}
