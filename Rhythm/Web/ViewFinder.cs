/*
 * Checks whether view files exist on disk under the application's base directory and returns the
 * first usable virtual path. The instance FindView records each requested path in FindedPaths and
 * keeps the latest answer in ResultPath. It delegates to static overloads that either check a
 * single path or try an array of paths in order.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhythm.Web
{
	public sealed class ViewFinder
	{
		static readonly string baseDir = AppDomainEx.CurrentDomain.BaseDirectory;
		ControllerContext controllerContext;
		DisplayModeProvider displayModeProvider;

		public string ResultPath { get; private set; }

		public readonly List<string> FindedPaths = new List<string>();

		public ControllerContext ControllerContext { get => controllerContext; set => controllerContext = value; }
		public DisplayModeProvider DisplayModeProvider { get => displayModeProvider; set => displayModeProvider = value; }

		public string FindView(VirtualPath viewVirtualPath, bool throwIfNotFound = false)
		{
			FindedPaths.Add(viewVirtualPath.Path);
			// ResultPath is overwritten on every call, including with null when the view is
			// missing and no exception was requested.
			return ResultPath = FindView(viewVirtualPath.Path, controllerContext, displayModeProvider, throwIfNotFound);
		}

		public static string FindView(string[] viewVirtualPaths, ControllerContext controllerContext, DisplayModeProvider displayModeProvider, bool throwIfNotFound = false)
		{
			for (int i = 0; i < viewVirtualPaths.Length; i++)
			{
				// Each candidate is checked without throwing so the loop can move on. A single
				// combined error is raised only after every candidate has failed.
				var result = FindView(viewVirtualPaths[i], controllerContext, displayModeProvider, false);
				if (result != null)
					return result;
			}

			if (throwIfNotFound)
				throw new FileNotFoundException("view not found in '" + string.Join("', '", viewVirtualPaths) + "'.");

			return null;
		}

		public static string FindView(string viewVirtualPath, ControllerContext controllerContext, DisplayModeProvider displayModeProvider, bool throwIfNotFound = false)
		{
			// A dot anywhere in the path satisfies this check. For example, ~/Views/Home/Index has
			// no dot and throws, while ~/Views/Home/Index.cshtml passes.
			if(viewVirtualPath.LastIndexOf('.')==-1)
				throw new ArgumentException("illegal viewVirtualPath '" + viewVirtualPath + "' format, must contains a dot.", nameof(viewVirtualPath));

			var isMono = Runtime.IsMono;
			if (!Exists(viewVirtualPath, throwIfNotFound, isMono))
			{
				if (throwIfNotFound)
					throw new FileNotFoundException("view '" + viewVirtualPath + "' not found.", viewVirtualPath);
				return null;
			}

			return viewVirtualPath;
		}

		public static bool Exists(string viewVirtualPath, bool throwIfNotFound, bool isMono)
		{
			// Drops the leading "/" of "/Views/x.cshtml", otherwise the first two characters of "~/Views/x.cshtml".
			// throwIfNotFound and isMono do not change the result.
			return File.Exists(Path.Combine(baseDir, viewVirtualPath.Substring(viewVirtualPath.StartsWith("/") ? 1 : 2)));
		}


		public static bool IsSpecificPath(string name)
		{
			// The name must be non-empty because its first character is indexed directly. The
			// method returns true only for a leading tilde or slash.
			switch (name[0])
			{
				case '~':
				case '/':
					return true;

				default:
					return false;
			}
		}
	}
}
