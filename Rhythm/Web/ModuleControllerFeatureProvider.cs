/*
 * Adds every controller type held in the ControllerManager's key cache to MVC's controller
 * feature. Module controllers are therefore discovered regardless of the application parts passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Rhythm.Web
{
    /// <summary>
    /// 模块提供Action扫描。
    /// </summary>
    public class ModuleControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
    {
        private ControllerManager controllerManager;

        public ModuleControllerFeatureProvider(
             ControllerManager controllerManager)
        {
            this.controllerManager = controllerManager;
        }

        /// <summary>
        /// 扫描模块中的控制器。
        /// </summary>
        /// <param name="parts"></param>
        /// <param name="feature"></param>
        public void PopulateFeature(
            IEnumerable<ApplicationPart> parts,
            ControllerFeature feature)
        {
            // Each cache value is a list of types. Because of the Contains check, a type listed
            // under several keys, or already found by another provider, is added only once.
            foreach (var controllerList in controllerManager.controllerKeyCache.Values)
            {
                foreach (var type in controllerList)
                {
                    var typeInfo = type.GetTypeInfo();

                    if (!feature.Controllers.Contains(typeInfo))
                    {
                        feature.Controllers.Add(typeInfo);
                    }
                }
            }
        }
    }
}
