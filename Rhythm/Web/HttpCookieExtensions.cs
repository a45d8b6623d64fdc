/*
 * Expires System.Net cookies by setting Expires to a time in the past relative to Date.GetNow(),
 * either for a single cookie or for named cookies in a collection. A null receiver is returned as
 * it is.
 */
using System.Net;
using static Rhythm.Utils;
namespace Rhythm.Web
{
    public static class HttpCookieExtensions
    {
        /// <summary>
        /// Marks the cookie as expired
        /// </summary>
        public static Cookie AsExpire(this Cookie cookie)
        {
            if (cookie != null)
            {
                // Ninety-nine days back, so the cookie is already past its expiry when it is sent.
                cookie.Expires = Date.GetNow().AddDays(-99);
            }
            return cookie;
        }
        /// <summary>
        /// Marks the cookie as expired
        /// </summary>
        public static CookieCollection Expire(this CookieCollection cookies, params string[] cookieNames)
        {
            if (cookies == null)
            {
                return null;
            }
            if (cookieNames != null)
            {
                for (int i = 0; i < cookieNames.Length; i++)
                {
                    // Names with no matching cookie are skipped.
                    var c = cookies[cookieNames[i]];
                    if (c != null)
                    {
                        c.Expires = Date.GetNow().AddDays(-1);
                        // Besides expiring the existing entry, this adds a new cookie of the same
                        // name with a null value, also dated one day back.
                        cookies.Add(new Cookie(c.Name, null) { Expires = Date.GetNow().AddDays(-1) });
                    }
                }
            }
            return cookies;
        }

    }
}
