/*
 * ApplicationEvent subtype whose constructor only forwards its two arguments to the base class and
 * is skipped when stepping in the debugger.
 */
using Rhythm.Web;

namespace Rhythm.Startup
{
	public class HttpApplicationPostAuthenticateRequest : ApplicationEvent
	{
		[System.Diagnostics.DebuggerStepThrough]
		public HttpApplicationPostAuthenticateRequest(WorkContext wc, HttpApplication app)
			: base(wc, app)
		{
		}
	}
}
