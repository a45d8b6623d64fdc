/*
 * An exception that carries an HTTP status code as an int. Each constructor comes in an int form
 * and an HttpStatusCode form, and the enum is cast to its number, so HttpStatusCode.NotFound is
 * stored as 404.
 */
using System;
using System.Net;

namespace Rhythm.Web
{
	[Serializable]
	public class HttpException : Exception
	{
		readonly int httpStatusCode;

		public HttpException(int httpStatusCode)
		{
			this.httpStatusCode = httpStatusCode;
		}

		public HttpException(HttpStatusCode httpStatusCode)
		{
			this.httpStatusCode = (int)httpStatusCode;
		}

		public HttpException(int httpStatusCode, string message)
			: base(message)
		{
			this.httpStatusCode = httpStatusCode;
		}

		public HttpException(HttpStatusCode httpStatusCode, string message)
			: base(message)
		{
			this.httpStatusCode = (int)httpStatusCode;
		}

		public HttpException(int httpStatusCode, string message, Exception inner)
			: base(message, inner)
		{
			this.httpStatusCode = httpStatusCode;
		}

		public HttpException(HttpStatusCode httpStatusCode, string message, Exception inner)
			: base(message, inner)
		{
			this.httpStatusCode = (int)httpStatusCode;
		}

		/// <summary>
		/// This is always the int given or cast at construction; there is no setter.
		/// </summary>
		public int StatusCode
		{
			get { return httpStatusCode; }
		}
	}
}
