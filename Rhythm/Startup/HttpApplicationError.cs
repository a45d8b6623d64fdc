/*
 * ApplicationEvent subtype that also carries an Exception, which callers assign after construction
 * because the constructor does not take one.
 */
using System;
using Rhythm.Web;

namespace Rhythm.Startup
{
	public class HttpApplicationError : ApplicationEvent
	{
		[System.Diagnostics.DebuggerStepThrough]
		public HttpApplicationError(WorkContext wc, HttpApplication app) : base(wc, app)
		{
		}

		/// <summary>
		/// Stays null until a caller sets it.
		/// </summary>
		public Exception Exception { get; set; }
	}
}
