/*
 * Derives MVC names from controller types and lambda expressions. The controller name is T's name
 * minus a trailing Controller; it is computed on first use and kept in a static field for each
 * closed generic type. Action names come from the method called at the top of a lambda body.
 * Internal helpers strip or test the Action and Controller suffixes on class names and pick member
 * accesses out of expressions.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;

namespace Rhythm.Web
{
    /// <summary>
    /// 指定获取Action或Controller名的一系列方法。
    /// </summary>
    public static class ControllerUtility<T>
    {
        private static Type type = typeof(T);

        private const string actionContainerNameStuffix = "Action";
        private const string controllerNameStuffix = "Controller";

        /// <summary>
        /// Null until GetControllerName first runs; there is one value per T, because each closed
        /// ControllerUtility&lt;T&gt; has its own statics.
        /// </summary>
        private static string controllerName;

        /// <summary>
        /// 根据Controller类获取Controller的名字。
        /// </summary>
        /// <returns>Controller的名字。</returns>
        public static string GetControllerName()
        {
            if (controllerName == null)
            {
                // Ordinal comparison makes the suffix check case-sensitive: HomeController gives
                // Home, while Homecontroller or Widget is returned unchanged. A type named exactly
                // Controller yields an empty string.
                if (type.Name.EndsWith(controllerNameStuffix, StringComparison.Ordinal))
                {
                    controllerName = type.Name.Substring(0, type.Name.Length - controllerNameStuffix.Length);
                }
                else
                {
                    controllerName = type.Name;
                }
            }
            return controllerName;
        }

        /// <summary>
        /// 通过表达式树获取Controller中的Method的名字。
        /// </summary>
        /// <param name="expression">操作Cotroller的表达式。</param>
        /// <returns>Method的名字。</returns>
        public static string GetActionName(Expression<Func<T, object>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            // Only the outermost call is read: for c => c.Index(id) the result is Index.
            return ExpressionAsMethod(expression).Name;
        }

        /// <summary>
        /// 通过表达式树获取Controller中的Method的名字。
        /// </summary>
        /// <param name="expression">操作Cotroller的表达式。</param>
        /// <returns>Method的名字。</returns>
        public static string GetActionName(Expression<Action<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            return ExpressionAsMethod(expression).Name;
        }

        /// <summary>
        /// 根据action容器的类名获取容器名。
        /// </summary>
        internal static string GetActionContainerName(String className)
        {
            // Unlike IsActionContainer, this does not check the suffix itself; it only requires
            // the name to be longer than Action and removes its last six characters, e.g.
            // UserAction gives User.
            if (className.Length <= actionContainerNameStuffix.Length)
            {
                throw new ActionHtmlBuildException(string.Format("不能识别你所传入的Action Container:{0}", className));
            }
            return className.Substring(0, className.Length - actionContainerNameStuffix.Length);
        }

        /// <summary>
        /// 根据action控制器的类名获取控制器名。
        /// </summary>
        internal static string GetControllerName(String className)
        {
            // The same rule applies with the ten-character Controller suffix: OrderController
            // gives Order, and a name of ten characters or fewer throws.
            if (className.Length <= controllerNameStuffix.Length)
            {
                throw new ActionHtmlBuildException(string.Format("不能识别你所传入的Action Controller:{0}", className));
            }
            return className.Substring(0, className.Length - controllerNameStuffix.Length);
        }

        /// <summary>
        /// 指示类名是否为action容器的类名。
        /// </summary>
        internal static bool IsActionContainer(string className)
        {
            // The length test rejects a class named just Action. This EndsWith uses the current
            // culture's comparison, unlike the ordinal check in GetControllerName.
            return className.EndsWith(actionContainerNameStuffix) && className.Length > actionContainerNameStuffix.Length;
        }

        /// <summary>
        /// 指示类名是否为action控制器的类名。
        /// </summary>
        internal static bool IsActionController(string className)
        {
            return className.EndsWith(controllerNameStuffix) && className.Length > controllerNameStuffix.Length;
        }

        /// <summary>
        /// Tests only the type's short Name, without its namespace.
        /// </summary>
        internal static bool IsActionContainer(Type type)
        {
            return IsActionContainer(type.Name);
        }

        internal static bool IsActionController(Type type)
        {
            return IsActionController(type.Name);
        }
        /// <summary>
        /// 将表达式转换为MethodInfo对象。
        /// </summary>
        /// <param name="expression">Method的表达式。</param>
        /// <returns>转换为Method的信息。</returns>
        internal static MethodInfo ExpressionAsMethod(LambdaExpression expression)
        {
            // The lambda body must itself be a method call; a body of any other kind fails at this
            // cast.
            MethodCallExpression methodCallExpression = (MethodCallExpression)expression.Body;
            if (methodCallExpression == null)
            {
                throw new InvalidCastException(string.Format("expression {0} can't convert to MethodInfo", expression.ToString()));
            }
            //获取表达式调用的Method。
            var method = methodCallExpression.Method;
            //没有异常，返回调用的Method。

            return method;
        }

        /// <summary>
        /// 检查给定的表达式是否是一个Method。
        /// </summary>
        /// <param name="expression">要检查的表达式。</param>
        /// <returns>如果是则返回true，否则返回false。</returns>
        internal static bool IsMethodExpression(Expression expression)
        {
            // Unwraps nested unary nodes such as Convert, so (object)c.Get() counts as a method
            // call.
            return expression is MethodCallExpression ||
                (expression is UnaryExpression && IsMethodExpression(((UnaryExpression)expression).Operand));

        }

        /// <summary>
        /// 检查给定的表达式是否获取或设置索引属性。
        /// </summary>
        /// <param name="expression">要检查的表达式。</param>
        /// <returns>如果获取或设置索引属性则返回true，否则返回false。</returns>
        internal static bool IsIndexedPropertyAccess(Expression expression)
        {
            // Relies on the expression's text containing get_Item, the accessor name of an indexer
            // such as list[0].
            return IsMethodExpression(expression) && expression.ToString().Contains("get_Item");
        }

        /// <summary>
        /// 从表达式转换为MemberExpression。
        /// </summary>
        /// <param name="expression">表达式。</param>
        /// <returns>转换后的MemberExpression。</returns>
        internal static MemberExpression GetMemberExpression(Expression expression)
        {
            return GetMemberExpression(expression, true);
        }

        /// <summary>
        /// 从表达式转换为MemberExpression。
        /// </summary>
        /// <param name="expression">表达式。</param>
        /// <param name="enforceCheck">是否开启表达式检查。</param>
        /// <returns>转换后的MemberExpression。</returns>
        internal static MemberExpression GetMemberExpression(Expression expression, bool enforceCheck)
        {
            MemberExpression memberExpression = null;
            // A Convert node appears when a value-type member is boxed to object, e.g. x =>
            // (object)x.Age, and its operand is taken. Any other node type leaves the result null.
            if (expression.NodeType == ExpressionType.Convert)
            {
                memberExpression = ((expression as UnaryExpression).Operand as MemberExpression);
            }
            else if (expression.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = expression as MemberExpression;
            }
            // With enforceCheck false, the caller receives null instead of an ArgumentException.
            if (enforceCheck && memberExpression == null)
            {
                throw new ArgumentException("Not a member access", "expression");
            }
            return memberExpression;
        }
    }
}
