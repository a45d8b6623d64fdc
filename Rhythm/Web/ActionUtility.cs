/*
 * Gives controller and action names for a controller type T by passing each call on to
 * ControllerUtility<T>, so the cached controller name and the expression parsing live in one
 * place. The constraint T : ControllerBase is checked only here; ControllerUtility<T> itself
 * accepts any type.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;

namespace Rhythm.Web
{
    /// <summary>
    /// 指定获取Action或Controller名的一系列方法。
    /// </summary> 
    public static class ActionUtility
    {

        /// <summary>
        /// 根据Controller类获取Controller的名字。
        /// </summary>
        /// <typeparam name="T">Controller类。</typeparam>
        /// <returns>Controller的名字。</returns>
        public static string GetControllerName<T>() where T : ControllerBase
        {
            // The name is computed once per T and then cached; for OrderController it is Order.
            return ControllerUtility<T>.GetControllerName();
        }

        /// <summary>
        /// 通过表达式树获取Controller中的Method的名字。
        /// </summary>
        /// <typeparam name="T">Controller类。</typeparam>
        /// <param name="expression">操作Cotroller的表达式。</param>
        /// <returns>Method的名字。</returns>
        public static string GetActionName<T>(Expression<Func<T, object>> expression) where T : ControllerBase
        {
            return ControllerUtility<T>.GetActionName(expression);
        }

        /// <summary>
        /// 通过表达式树获取Controller中的Method的名字。
        /// </summary>
        /// <typeparam name="T">Controller类。</typeparam>
        /// <param name="expression">操作Cotroller的表达式。</param>
        /// <returns>Method的名字。</returns>
        public static string GetActionName<T>(Expression<Action<T>> expression) where T : ControllerBase
        {
            // This overload covers calls to void methods, e.g. c => c.Delete(5) gives Delete; the
            // expression is only inspected, so its arguments are never evaluated.
            return ControllerUtility<T>.GetActionName(expression);
        }


    }
}
