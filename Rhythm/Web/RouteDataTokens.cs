/*
 * Snapshot of the routing information for one request. The constructor reads the namespaces,
 * generic controller type, organization, module, area and subarea once through RouteDataExtensions
 * and stores them in fields, which the properties and the debugger display expose. These derived
 * values are computed only once, so later changes to the route data do not update them.
 * DataTokens, however, still refers to the same dictionary instance.
 */
using Microsoft.AspNetCore.Routing;
using System;

namespace Rhythm.Web
{
	[System.Diagnostics.DebuggerDisplay(@"organization = {organizationName}, module = {moduleName}, controller = {controllerName}, areaName = {areaName}, subAreaName = {subAreaName}")]
	public class RouteDataTokens
	{
		internal RouteData routeData;
		internal RouteBase route;
		internal RouteValueDictionary dataTokens;
		internal string[] namespaces;
		internal string controllerName;
		internal Type controllerGenericTypes;

		internal string organizationName;
		internal string moduleName;
		internal string areaName;
		internal string subAreaName;

		public RouteData RouteData { get => routeData; set => routeData = value; }
		/// <summary>
		/// The constructor never sets Route, so it stays null until assigned.
		/// </summary>
		public RouteBase Route { get => route; set => route = value; }
		public RouteValueDictionary DataTokens { get => dataTokens; set => dataTokens = value; }
		public string[] Namespaces { get => namespaces; set => namespaces = value; }
		public string ControllerName { get => controllerName; set => controllerName = value; }
		public string OrganizationName { get => organizationName; set => organizationName = value; }
		public string ModuleName { get => moduleName; set => moduleName = value; }
		public string AreaName { get => areaName; set => areaName = value; }
		public string SubAreaName { get => subAreaName; set => subAreaName = value; }
		public Type ControllerGenericTypes { get => controllerGenericTypes; set => controllerGenericTypes = value; }



		public RouteDataTokens(RouteData routeData, string controller)
		{
			RouteData = routeData;
			ControllerName = controller;
			DataTokens = routeData.DataTokens;
			// Namespaces come only from DataTokens, not from the route values.
			Namespaces = RouteDataExtensions.GetNamespaces(DataTokens);
			// This throws if a controllerGenericTypes name cannot be resolved, so construction
			// fails rather than leaving the property null.
			ControllerGenericTypes = RouteDataExtensions.GetControllerGenericTypes(routeData);
			OrganizationName = RouteDataExtensions.GetOrganizationName(routeData);
			ModuleName = RouteDataExtensions.GetModuleName(routeData);
			AreaName = RouteDataExtensions.GetAreaName(routeData);
			this.SubAreaName = RouteDataExtensions.GetSubAreaName(RouteData);
		}
	}
}
