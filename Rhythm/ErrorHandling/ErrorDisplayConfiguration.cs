/*
 * Holds how errors are shown, with a shared Default that shows custom errors to remote requests
 * only.
 */
using System;

namespace Rhythm.ErrorHandling
{
	[TypeDisplay(Name = "错误信息配置")]
	public class ErrorDisplayConfiguration : IFormattable
	{
		public ErrorDisplayMode DisplayMode { get; set; }

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return "";
		}

		public static readonly ErrorDisplayConfiguration Default = new ErrorDisplayConfiguration { DisplayMode = ErrorDisplayMode.ShowCustomErrorRemoteOnly };
	}
}
