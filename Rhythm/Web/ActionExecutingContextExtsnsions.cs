/*
 * Builds a log-style description of an MVC controller action call, with one overload for the
 * context after the action has run and one for the context before it runs. Both return an empty
 * string for a null context. Each writes a controller line, a CRLF, and an action line. The action
 * line is followed by a parenthesized name:value list in parameter order, or "();" when the action
 * declares no parameters. All formatting uses the invariant culture.
 */
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Globalization;

namespace Rhythm.Web {
    public static class ActionExecutingContextExtsnsions {





        public static String GetInvocationMessage(this ActionExecutedContext actionContext)
        {
            if (actionContext == null)
            {
                return "";
            }

            String message = "";
            var action = actionContext.ActionDescriptor;
            var controllerAction = action as ControllerActionDescriptor;
            var parameters = action.Parameters;
            // When Controller is null, the null-conditional chain yields null, which String.Format
            // writes as empty text, so the type slot shows "".
            message += String.Format(CultureInfo.InvariantCulture, "Controller: \"{0}\" , Controller Type: \"{1}\" \r\n", controllerAction.ControllerName, actionContext.Controller?.GetType()?.FullName);
            message += String.Format(CultureInfo.InvariantCulture, "Action: {0}", action.DisplayName);
            if (parameters != null && parameters.Count > 0)
            {
                Object[] args = new object[parameters.Count];
                message += String.Format(CultureInfo.InvariantCulture, "(");
                if (parameters.Count == 1)
                {
                    var name = parameters[0].Name;
                    message += String.Format(CultureInfo.InvariantCulture, "{0}:{1}", name, args[0] == null ? "null" : args[0].ToString());
                }
                else
                {
                    // The loop stops one short of the end so that every item but the last gets a
                    // trailing comma; the last item is appended on its own without one.
                    for (int i = 0; i < parameters.Count - 1; i++)
                    {
                        var name = parameters[i].Name;
                        message += String.Format(CultureInfo.InvariantCulture, "{0}:{1},", name, args[i] == null ? "null" : args[i].ToString());

                    }
                    var lastIndex = parameters.Count - 1;
                    var lastName = parameters[lastIndex].Name;
                    message += String.Format(CultureInfo.InvariantCulture, "{0}:{1}", lastName, args[lastIndex] == null ? "null" : args[lastIndex].ToString());
                }
                message += ");";
            }
            else
            {
                message += "();";
            }
            return message;
        }
        /// <summary>
        /// Same layout as the overload above, but each value is looked up by parameter name in
        /// ActionArguments, the values bound before the action runs. For example, id=5 and name="a"
        /// give "(id:5,name:a);".
        /// </summary>
        public static String GetInvocationMessage(this ActionExecutingContext actionContext)
        {
            if (actionContext == null)
            {
                return "";
            }

            String message = "";
            var action = actionContext.ActionDescriptor;
            var controllerAction = action as ControllerActionDescriptor;
            var parameters = action.Parameters;
            var arguments = actionContext.ActionArguments;
            message += String.Format(CultureInfo.InvariantCulture, "Controller: \"{0}\" , Controller Type: \"{1}\" \r\n", controllerAction.ControllerName, actionContext.Controller?.GetType()?.FullName);
            message += String.Format(CultureInfo.InvariantCulture, "Action: {0}", action.DisplayName);
            if (parameters != null && parameters.Count > 0)
            {
                message += String.Format(CultureInfo.InvariantCulture, "(");
                if (arguments.Count == 1)
                {
                    var name = parameters[0].Name;
                    // A name absent from ActionArguments and a bound null value both print as
                    // "null".
                    message += String.Format(CultureInfo.InvariantCulture, "{0}:{1}", name, arguments.TryGetValue(name, out var value) && value != null ? value.ToString() : "null");
                }
                else
                {
                    for (int i = 0; i < parameters.Count - 1; i++)
                    {
                        var name = parameters[i].Name;
                        message += String.Format(CultureInfo.InvariantCulture, "{0}:{1},", name, arguments.TryGetValue(name, out var value) && value != null ? value.ToString() : "null");

                    }
                    // For parameters a, b and c, the loop writes "a:…,b:…," and this step appends
                    // "c:…" with no comma.
                    var lastIndex = parameters.Count - 1;
                    var lastName = parameters[lastIndex].Name;
                    message += String.Format(CultureInfo.InvariantCulture, "{0}:{1}", lastName, arguments.TryGetValue(lastName, out var lastValue) && lastValue != null ? lastValue.ToString() : "null");
                }
                message += ");";
            }
            else
            {
                message += "();";
            }
            return message;
        }
    }

}
