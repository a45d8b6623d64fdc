using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using System;

namespace Rhythm.Modular
{
    /// <summary>
    /// Lets MVC select only the actions of the controller type that ModuleRouter found for the
    /// request, so that controllers of the same name in other areas are not candidates.
    /// </summary>
    public class ModuleControllerActionConstraint : IActionConstraint, IControllerModelConvention
    {
        /// <summary>
        /// The data token under which ModuleRouter hands the controller type on.
        /// </summary>
        public const string ControllerTypeKey = "ModuleControllerType";

        public int Order => 0;

        public bool Accept(ActionConstraintContext context)
        {
            return !(context.RouteContext.RouteData.DataTokens[ControllerTypeKey] is Type type)
                || (context.CurrentCandidate.Action as ControllerActionDescriptor)?.ControllerTypeInfo == type;
        }

        public void Apply(ControllerModel controller)
        {
            foreach (var action in controller.Actions)
            {
                foreach (var selector in action.Selectors)
                {
                    selector.ActionConstraints.Add(this);
                }
            }
        }
    }
}
