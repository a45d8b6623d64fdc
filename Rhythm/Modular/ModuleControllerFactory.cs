using Microsoft.AspNetCore.Routing;
using Rhythm.Web;
using System;
using System.Collections.Generic;

namespace Rhythm.Modular
{
    /// <summary>
    /// Finds the controller type a matched route names, among the controllers ControllerManager
    /// has registered.
    /// </summary>
    public class ModuleControllerFactory
    {
        private readonly ControllerManager controllerManager;

        public ModuleControllerFactory(ControllerManager controllerManager)
        {
            this.controllerManager = controllerManager ?? throw new ArgumentNullException(nameof(controllerManager));
        }

        /// <summary>
        /// Looks the "controller" route value up among the module's controllers when a "module"
        /// value ("organization/module") is given, else among all controllers. With an "area"
        /// value only controllers with that namespace segment qualify: area "Management" takes
        /// "Acme.Sales.Web.Management.OrdersController". The first registered of those that
        /// qualify wins; null when none does.
        /// </summary>
        public Type GetControllerType(RouteContext context)
        {
            var values = context.RouteData.Values;
            var controllerName = values["controller"] as string;
            if (string.IsNullOrEmpty(controllerName))
            {
                return null;
            }

            List<Type> types;
            var module = values["module"] as string;
            if (!string.IsNullOrEmpty(module))
            {
                if (!controllerManager.ModuleControllerKeyMao.TryGetValue(module, out var moduleControllers)
                    || !moduleControllers.TryGetValue(controllerName, out types))
                {
                    return null;
                }
            }
            else if (!controllerManager.ControllerKeyMap.TryGetValue(controllerName, out types))
            {
                return null;
            }

            var area = values["area"] as string;
            for (int i = 0; i < types.Count; i++)
            {
                if (string.IsNullOrEmpty(area) || InArea(types[i], area))
                {
                    return types[i];
                }
            }
            return null;
        }

        static bool InArea(Type type, string area)
        {
            var ns = type.Namespace;
            if (ns == null)
            {
                return false;
            }
            var fragments = ns.Split('.');
            for (int i = 0; i < fragments.Length; i++)
            {
                if (string.Equals(fragments[i], area, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
