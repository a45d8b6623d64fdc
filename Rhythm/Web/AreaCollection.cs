/*
 * Registers an area's routes onto the shared route builder. Each registration gets a context bound
 * to its area name and to Routes; it is initialized first, then registers its routes inside a
 * trace scope opened on the given context.
 */
using Rhythm.Diagnostics.Trace;
using Rhythm.Core;
using System.Collections.Generic;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Rhythm.Web
{
    /// <summary>
    /// Keeps track of <see cref="AreaRegistration"/> instances used in an ASP.NET application.
    /// </summary>
    public class AreaCollection
    {
        public IList<AreaRegistration> Areas { get; set; }

        public IRouteBuilder Routes { get; set; }

        public void RegisterArea(IContext wc, AreaRegistration registration)
        {
            var context = new AreaRegistrationContext(registration.AreaName, Routes);
            // Initialize runs outside the trace, so only the RegisterArea call runs inside the
            // traced scope.
            registration.Initialize(context);

            using (wc.BeginTrace(new AreaRegistrationEvent
            {
                AreaRegistration = registration,
                AreaRegistrationContext = context,
                AreaName = registration.AreaName
            }))
            {
                registration.RegisterArea(context);
            }
        }
    }
}
