/*
 * Supplies a context's culture on demand. TryGetValue reads the HTTP request held by the context
 * and picks the first requested language that the LocalizationManager has resources for. When no
 * language qualifies it falls back to the current culture.
 */
using Rhythm.Core;
using System;

namespace Rhythm.Globalization
{
    public class CultureLazyValue : LazyValueBase<Culture>
    {
        private LocalizationManager lm;
        private Type globalLocalizationType;

        public CultureLazyValue(IContext context, LocalizationManager lm, Type globalLocalizationType) : base(context)
        {
            if (lm == null)
            {
                throw new ArgumentNullException("lm");
            }
            if (globalLocalizationType == null)
            {
                throw new ArgumentNullException("globalLocalizationType");
            }
            this.lm = lm;
            this.globalLocalizationType = globalLocalizationType;
        }
        protected override void OnSetValue(Culture value)
        {

        }

        /// <summary>
        /// Returns false with a null value when there is no HTTP context, when reading Request
        /// throws, or when Request is null. Once a request exists, the result is always true.
        /// </summary>
        protected override bool TryGetValue(out Culture value)
        {
            var httpContext = context.HttpContext;
            if (httpContext == null)
            {
                value = null;
                return false;
            }

            var request = default(Microsoft.AspNetCore.Http.HttpRequest);
            try
            {
                request = httpContext.Request;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }

            if (request == null)
            {
                value = null;
                return false;
            }

            value = LocalizationUtility.GetLang(request, lm, globalLocalizationType) ?? Culture.GetCurrentCulture();
            return true;
        }

    }
}
