/*
 * Offers obsolete-marked helpers that map "~/"- and "Attachments/"-prefixed URLs onto a web root
 * captured from HttpRuntimeEx.Default at class initialization, with the same rules as
 * VirtualPathUtility.MapWebRoot; ToWebPath only forwards to Map.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Rhythm.Web
{
    public static class WebPath
    {
        public static readonly string WebRoot = HttpRuntimeEx.Default.WebRoot;

        [System.Obsolete]
        public static string Map(string scUrl)
        {
            if (scUrl == null)
            {
                return null;
            }
            if (scUrl.Length >= 2 && scUrl[0] == '~' && scUrl[1] == '/')
            {
                return WebRoot + scUrl.Substring(2);
            }
            else if (scUrl.StartsWith("Attachments/"))
            {
                return WebRoot + scUrl;
            }
            return scUrl;
        }
        [System.Obsolete]
        public static string ToWebPath(string scUrl)
        {
            return Map(scUrl);
        }

    }
}
