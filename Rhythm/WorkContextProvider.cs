/*
 * Stores and reads the current IContext in the features collection of the current HTTP request, so
 * the context is tied to that request.
 */
namespace Rhythm
{
    using System;
    using Microsoft.AspNetCore.Http;

    public class WorkContextProvider : IContextProvider
    {
        private IHttpContextAccessor _httpContextAccessor;

        public WorkContextProvider(IHttpContextAccessor httpContextAccessor)
        {
            this._httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Gets the Context value, stored in HttpContext.Features
        /// </summary>
        public IContext Context
        {
            // Returns null rather than throwing when there is no accessor, no current request, or
            // no IContext feature set.
            get => this._httpContextAccessor?.HttpContext?.Features.Get<IContext>();

            set
            {
                if (this._httpContextAccessor == null)
                {
                    throw new NotSupportedException("Unable to set Context, _httpContextAccessor not intialized!");
                }

                var contextNow = this._httpContextAccessor.HttpContext;
                if (contextNow == null)
                {
                    throw new NotSupportedException("Unable to set Context, HttpContext.Current returns null");
                }

                // The feature is stored under the IContext type, the same key the getter reads
                // with.
                contextNow.Features.Set(value);
            }
        }

        private static readonly System.Type key = typeof(IContext);
    }
}
