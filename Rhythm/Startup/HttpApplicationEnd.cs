/*
 * Event type that adds nothing; construction only forwards both arguments to ApplicationEvent.
 */
using Rhythm.Web;

namespace Rhythm.Startup
{
	public class HttpApplicationEnd : ApplicationEvent
	{
		[System.Diagnostics.DebuggerStepThrough]
		public HttpApplicationEnd(WorkContext wc, HttpApplication app)
			: base(wc, app)
		{
		}
	}
}
