/*
 * Gets the IContext feature of an HttpContext as WorkContext: missing yields null, another type
 * throws.
 */
using Microsoft.AspNetCore.Http;

namespace Rhythm
{
    public static partial class WorkContextExtensions
    {
        public static WorkContext WorkContext(this HttpContext context)
        {
            var ctx = context.Features.Get<IContext>();
            return (WorkContext)ctx;
        }
    }
}
