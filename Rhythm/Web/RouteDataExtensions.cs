/*
 * Reads routing values by key, converting non-string values with ToString and returning null when
 * a key is absent or holds null. Most readers try RouteData.Values first and fall back to
 * DataTokens; GetAreaName(RouteData) reverses that order. The module lookups add a final fallback
 * to the controller assembly's simple name. GetNamespaces pulls a string sequence out of a route
 * value dictionary.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using System;
using System.Linq;

namespace Rhythm.Web
{
	public static class RouteDataExtensions
	{
		public static Type GetControllerGenericTypes(RouteData routeData)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			object value;
			string result;
			// Type.GetType is called with throwOnError set to true, so a name it cannot resolve
			// throws instead of returning null. Only a missing or empty value gives null.
			if (routeData.Values.TryGetValue("controllerGenericTypes", out value) && value != null)
			{
				result = value as string ?? value.ToString();
			}
			else if (routeData.DataTokens.TryGetValue("controllerGenericTypes", out value) && value != null)
			{
				result = value as string ?? value.ToString();
			}
			else
			{
				return null;
			}

			if (string.IsNullOrEmpty(result))
			{
				return null;
			}

			return Type.GetType(result, true);
		}

		public static string GetOrganizationName(RouteData routeData)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			object value;
			if (routeData.Values.TryGetValue("organization", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else if (routeData.DataTokens.TryGetValue("organization", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the "controller" value from the <see cref="RouteData.Values"/> or <see cref="RouteData.DataTokens"/> collection.
		/// </summary>
		/// <param name="routeData">The route data.</param>
		/// <returns>The "controller" value, or null if it is not found.</returns>
		/// <exception cref="System.ArgumentNullException">Thrown if <paramref name="routeData"/> is null.</exception>
		public static string GetControllerName(this RouteData routeData)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			object value;
			if (routeData.Values.TryGetValue("controller", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else if (routeData.DataTokens.TryGetValue("controller", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the "area" value from the <see cref="RouteData.DataTokens"/> or <see cref="RouteData.Values"/> collection.
		/// </summary>
		/// <param name="routeData">The route data.</param>
		/// <returns>The "area" value, or null if it is not found.</returns>
		/// <exception cref="System.ArgumentNullException">Thrown if <paramref name="routeData"/> is null.</exception>
		public static string GetAreaName(this RouteData routeData)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			object value;
			// DataTokens is checked first here, so an area token set on the route overrides an
			// area route value; the other readers check Values first.
			if (routeData.DataTokens.TryGetValue("area", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else if (routeData.Values.TryGetValue("area", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else
			{
				return null;
			}
		}

		public static string GetModuleName(this RouteData routeData)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			object value;
			if (routeData.Values.TryGetValue("module", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else if (routeData.DataTokens.TryGetValue("module", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else
			{
				// Returning null here lets the two-argument overload fall back to the assembly
				// name.
				return null;//就没有module
			}
		}


		public static string GetModuleName(ControllerContext controllerContext)
		{
			if (controllerContext == null)
				throw new ArgumentNullException(nameof(controllerContext));

			var descriptor = controllerContext.ActionDescriptor;
			if (descriptor != null)
			{
				var ti = descriptor.ControllerTypeInfo;
				// The controller type is first passed through GetNonProxyType, and the assembly
				// fallback uses the assembly of the type that call returns.
				var ct = ControllerExtensions.GetControllerType(ti.AsType());
				return GetModuleName(controllerContext.RouteData, ct);
			}
			// Returns null when the context has no action descriptor.
			return null;
		}

		//设计上module就应该是controller所在的程序集名称的层级格式，所以不存在controller设置在例外的命名空间中的情况。
		//但依然必须提供这种功能。
		public static string GetModuleName(RouteData routeData, Type controllerType)
		{
			if (routeData == null)
				throw new ArgumentNullException(nameof(routeData));
			if (controllerType == null)
				throw new ArgumentNullException(nameof(controllerType));

			// A module route value wins. Otherwise the assembly's simple name is used, so an
			// assembly named Org.Mod gives Org.Mod.
			return GetModuleName(routeData) ??
				controllerType.Assembly.GetName().Name;
		}

		public static string GetAreaName(this RouteBase route)
		{
			if (route == null)
				throw new ArgumentNullException(nameof(route));
			if (route.DataTokens != null)
			{
				// This uses an as cast rather than ToString, so a non-string area token yields
				// null. A missing key also yields null through RouteValueDictionary's indexer.
				return route.DataTokens["area"] as string;
			}
			else
				return null;
		}

		public static string GetSubAreaName(RouteData routeData)
		{
			if (routeData == null)
			{
				throw new ArgumentNullException(nameof(routeData));
			}
			object value;
			// In the final branch, value is always null because it came from a failed or
			// null-valued lookup, so the method returns null like the other readers.
			if (routeData.Values.TryGetValue("subArea", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else if (routeData.DataTokens.TryGetValue("subArea", out value) && value != null)
			{
				return value as string ?? value.ToString();
			}
			else
				return (string)value;
		}

		public static string[] GetNamespaces(RouteValueDictionary routeValues)
		{
			// Only a value typed as IEnumerable<string> counts. A single string is an
			// IEnumerable<char> and gives null, a string[] is returned as it is, and any other
			// sequence is copied with ToArray.
			if (!routeValues.TryGetValue("Namespaces", out var value))
				return null;

			if (!(value is System.Collections.Generic.IEnumerable<string> nss))
				return null;

			return value as string[] ?? nss.ToArray();
		}
	}
}
