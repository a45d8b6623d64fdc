/*
 * Carries everything needed to render one error: configuration, exception, whether the request is
 * local, and both contexts.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace Rhythm.ErrorHandling
{
	public class ErrorDisplayContext
	{
		public ErrorDisplayConfiguration Configuration { get; set; }
		public Exception Exception { get; set; }
		public bool IsLocal { get; set; }
		public IContext WorkContext { get; set; }
		public HttpContext HttpContext { get; set; }
	}
}
