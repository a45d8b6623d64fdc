/*
 * Event type with no members of its own; its constructor hands the work context and application
 * straight to ApplicationEvent.
 */
using Rhythm.Web;

namespace Rhythm.Startup
{
	public class HttpApplicationBeginRequest : ApplicationEvent
	{
		/// <summary>
		/// The debugger steps over this constructor, since it does nothing beyond the base call.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		public HttpApplicationBeginRequest(WorkContext wc, HttpApplication app)
			: base(wc, app)
		{
		}
	}
}
