/*
 * Unwraps reflection and task wrapper exceptions to reach the exception that carries the
 * meaningful message. GetMessage returns that exception's Message.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using Rhythm.Diagnostics.Trace;

namespace Rhythm.ErrorHandling
{
	public static class ExceptionUtility
	{
		public static string GetMessage(Exception exception)
		{
			return GetException(exception).Message;
		}

		public static Exception GetException(this Exception exception)
		{
			// Recurses, so nested TargetInvocationExceptions are all peeled off.
			if (exception is TargetInvocationException) return GetException(exception.InnerException);
			if (exception is AggregateException)
			{
				AggregateException ae = (AggregateException)exception;
				// Only a single-inner AggregateException is unwrapped. With two or more inner
				// exceptions the aggregate itself is returned, so no inner exception is chosen
				// over the others.
				if (ae.InnerExceptions != null && ae.InnerExceptions.Count == 1) return GetException(ae.InnerException);
				return ae;
			}
			return exception;
		}
	}
}
