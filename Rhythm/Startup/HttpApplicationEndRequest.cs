/*
 * ApplicationEvent subtype without members; its constructor passes the context and application
 * through unchanged.
 */
using Rhythm.Web;

namespace Rhythm.Startup
{
	public class HttpApplicationEndRequest : ApplicationEvent
	{
		public HttpApplicationEndRequest(WorkContext wc, HttpApplication app)
			: base(wc, app)
		{
		}
	}
}
