/*
 * Both overloads run a controller instance's type, or a given type, through GetNonProxyType, so
 * lookups use whatever type that call returns.
 */
using Microsoft.AspNetCore.Mvc;
using Rhythm.Reflection;
using System;

namespace Rhythm.Web
{
	public static class ControllerExtensions
	{
		public static Type GetControllerType(this ControllerBase ct)
		{
			return ct.GetType().GetNonProxyType();
		}

		public static Type GetControllerType(this Type type)
		{
			return type.GetNonProxyType();
		}
	}
}
