/*
 * Describes one view lookup: the area, organization, module, controller and view names, the
 * controller type and the resulting virtual path.
 */
using Rhythm.Collections.Generic;
using Rhythm.Configuration;
using Rhythm.Data;
using Rhythm.Depedency;
using Rhythm.Modular;
using Rhythm.Serialization;
using Rhythm.Startup;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Security.Principal;

namespace Rhythm.Web
{
	[System.Diagnostics.DebuggerDisplay("AreaName = {AreaName},ModuleName = {ModuleName},ControllerName = {ControllerName},ControllerName = {ControllerName},ViewName = {ViewName},Path={Path}")]
	struct FindViewPathDef
	{
		/// <summary>
		/// Copies every field except ViewAppendName, which it recomputes from AreaName and the
		/// namespace of ControllerType, so ControllerType must be non-null.
		/// </summary>
		public FindViewPathDef(FindViewPathDef other)
		{
			ViewName = other.ViewName;
			AreaName = other.AreaName;
			OrganizationName = other.OrganizationName;
			ModuleName = other.ModuleName;
			ModuleDir = other.ModuleDir;
			ControllerName = other.ControllerName;
			Path = other.Path;
			ControllerType = other.ControllerType;
			ViewAppendName = FindViewPathDef.GetViewAppendName(AreaName, ControllerType.Namespace);
		}

		/// <summary>
		/// Returns what follows "Web.&lt;area&gt;" in the namespace, or null when the area is
		/// empty, the part is absent, or the part ends the namespace. For example, area Admin with
		/// namespace App.Web.Admin.Controllers gives index 4 and lastIndex 16, so the result is
		/// ".Controllers".
		/// </summary>
		public static string GetViewAppendName(string areaName, string @namespace)
		{
			if (String.IsNullOrEmpty(areaName))
			{
				return null;
			}

			var part = "Web." + areaName;

			int index = @namespace.LastIndexOf(part);
			var lastIndex = @namespace.Length - part.Length;
			if (index != -1 && index != lastIndex)
			{
				return @namespace.Substring(index + part.Length);
			}

			return null;
		}

		public string AreaName;
		public string OrganizationName;
		public string ModuleName;
		public string ModuleDir;
		public string ControllerName;
		public Type ControllerType;
		public string ViewName;
		public string ViewAppendName;
		public VirtualPath Path;
	}
}
