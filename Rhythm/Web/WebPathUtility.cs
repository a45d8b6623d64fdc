/*
 * Provides the same web-root mapping as VirtualPathUtility.MapWebRoot as a string extension
 * method, using its own copy of HttpRuntimeEx.Default.WebRoot.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Rhythm.Web
{
    public static class WebPathUtility
    {
        public static readonly string WebRoot = HttpRuntimeEx.Default.WebRoot;

        public static string MapToWebPath(this string scUrl)
        {
            if (scUrl == null)
            {
                return null;
            }
            if (scUrl.Length >= 2 && scUrl[0] == '~' && scUrl[1] == '/')
            {
                // With root "/app/", "~/x" gives "/app/x".
                return WebRoot + scUrl.Substring(2);
            }
            else if (scUrl.StartsWith("Attachments/"))
            {
                return WebRoot + scUrl;
            }
            return scUrl;
        }


    }
}
