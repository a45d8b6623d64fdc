using Microsoft.AspNetCore.Http;
using System;

namespace Rhythm.Web
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// True when the request carries the header "X-Requested-With: XMLHttpRequest", which
        /// jQuery and most ajax libraries send.
        /// </summary>
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            return string.Equals(request.Headers["X-Requested-With"], "XMLHttpRequest", StringComparison.Ordinal);
        }
    }
}
