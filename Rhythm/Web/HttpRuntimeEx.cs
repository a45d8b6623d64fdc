/*
 * Holds settable application path settings, the web root and the application virtual path, on an
 * instance reached through the static Default property.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;

namespace Rhythm.Web
{
    public class HttpRuntimeEx
    {
        // The site root until a host sets its own; "~/a" then maps to "/a".
        private string webRoot = "/";
        private string appDomainAppVirtualPath;
        /// <summary>
        /// Null until assigned. WebPath, WebPathUtility and VirtualPathUtility copy Default.WebRoot
        /// into static readonly fields, so Default must be set before they are first used, and
        /// later changes to WebRoot do not reach them.
        /// </summary>
        public static HttpRuntimeEx Default
        {
            get ;
            set;
        }

        public HttpRuntimeEx()
        {
            
        }
        public string AppDomainAppVirtualPath
        {
            get
            {
                return appDomainAppVirtualPath;
            }
            set
            {
                appDomainAppVirtualPath = value;
            }
        }

        public string WebRoot
        {
            get
            {
                return webRoot;
            }
            set
            {
                webRoot = value;
            }
        }

        /// <summary>
        /// Empty body; calling it has no effect.
        /// </summary>
        public void UnloadAppDomain()
        {
        }
    }
}
