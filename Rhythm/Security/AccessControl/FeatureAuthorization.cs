/*
 * On/off authorization result; its formatting ignores both arguments and returns the default
 * object text.
 */
using System;
namespace Rhythm.Security.AccessControl
{
	[TypeDisplay(Name="功能权限")]
	public class FeatureAuthorization:IFormattable
	{
		public bool Value{get;set;}


		public string ToString(string format, IFormatProvider formatProvider)
		{
			return base.ToString ();
		}
	}
}
