using Microsoft.AspNetCore.Mvc;

namespace Rhythm.Web
{
    /// <summary>
    /// Base of the framework's MVC controllers: gives them the request's work context.
    /// </summary>
    public abstract class RhythmControllerBase : Controller
    {
        /// <summary>
        /// The context WorkContextLifecycleMiddleware set up for this request; null outside a request
        /// or when the middleware is not in the pipeline.
        /// </summary>
        public IContext WorkContext
        {
            get { return HttpContext?.WorkContext(); }
        }
    }
}
