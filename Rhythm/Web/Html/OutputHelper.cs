/*
 * Turns model accessors, given as compiled expressions or plain delegates, into functions that map
 * a model to a string for HTML output. Raw and the typed Output overloads call the accessor
 * through Invoke, and the LambdaExpression overload uses DynamicInvoke in its own try block.
 * Either way, any exception from the accessor is rethrown as InvalidOperationException with the
 * extra message, the model type and the accessor, and the original exception is kept as the inner
 * one. Compilation happens once when a wrapper is built, and each returned function only calls the
 * cached delegate.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个输出辅助类型。
    /// </summary>
    public class OutputHelper
    {
        #region Output

        /// <summary>
        /// Default extra message for the delegate overload. It is joined directly to the fixed text
        /// with no separator.
        /// </summary>
        internal const string ErrorCustomOutput = "请检查 DataTable 的自定义 Output。";

        /// <summary>
        /// Default extra message for the expression overloads. Its trailing space separates it from
        /// the fixed text that follows in the exception message.
        /// </summary>
        internal const string ErrorByExpression = "出错可能是由于 DataTable 中定义的属性访问有多级，如 m.Province.Name，其中有一级访问时发生异常，请改为自定义 Output 的方式调试出错原因。 ";

        /// <summary>
		/// 将目标对象转换为 <see cref="System.String"/> 类型。
		/// </summary>
        /// <param name="obj">要转换的目标对象。</param>
		public static string ConvertToString(object obj)
        {
            // Convert.ToString gives an empty string for null, unlike the Output wrappers, which
            // return null.
            return Convert.ToString(obj);
        }

        /// <summary>
        /// 将指定的表达式封装为 <c>Func{TModel, TProperty}</c> 类型的属性访问器。
        /// </summary>
        /// <typeparam name="TModel">输入类型，通常表示表示模型类型。</typeparam>
        /// <typeparam name="TProperty">输出类型，通常表示属性类型。</typeparam>
        /// <param name="expression">要封装的表达式。</param>
        /// <param name="errorMessage">错误附加信息。</param>
        public static Func<TModel, TProperty> Raw<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression, string errorMessage)
        {
            // Compiled without a PDB debug info generator, which .NET Core does not support.
            Func<TModel, TProperty> accessor = expression.Compile();
            // The closure reuses the compiled delegate and only adds the error wrapping. It
            // returns the raw TProperty rather than a string.
            return m => Invoke<TModel, TProperty>(accessor, m, errorMessage);
        }

        /// <summary>
        /// 将指定的属性访问器直接封装为 HTML 输出函数。
        /// </summary>
        /// <typeparam name="TModel">输入类型，通常表示表示模型类型。</typeparam>
        /// <typeparam name="TProperty">输出类型，通常表示属性类型。</typeparam>
        /// <param name="accessor">要封装的属性访问器。</param>
        /// <param name="errorMessage">错误附加信息。</param>
        public static Func<TModel, string> Output<TModel, TProperty>(Func<TModel, TProperty> accessor, string errorMessage = ErrorCustomOutput)
        {
            return m =>
            {
                TProperty value = Invoke<TModel, TProperty>(accessor, m, errorMessage);
                // A null result is returned as null rather than passed to Convert.ToString, which
                // would give an empty string.
                if (value == null) return null;
                return Convert.ToString(value);
            };
        }


        /// <summary>
        /// 将指定的属性访问表达式转换为 HTML 输出函数。
        /// </summary>
        /// <typeparam name="TModel">输入类型，通常表示表示模型类型。</typeparam>
        /// <typeparam name="TProperty">输出类型，通常表示属性类型。</typeparam>
        /// <param name="expression">表示属性访问器的 Lambda 表达式。</param>
        /// <param name="errorMessage">错误附加信息。</param>
        public static Func<TModel, string> Output<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression, string errorMessage = ErrorByExpression)
        {
            // The expression is compiled once per Output call, not once per model, and the closure
            // below captures the result.
            Func<TModel, TProperty> accessor = expression.Compile();

            return m =>
            {
                TProperty value = Invoke<TModel, TProperty>(accessor, m, errorMessage);
                if (value == null) return null;
                return Convert.ToString(value);
            };
        }


        /// <summary>
        /// 将指定的属性访问表达式转换为 HTML 输出函数。
        /// </summary>
        /// <typeparam name="TModel">输入类型，通常表示表示模型类型。</typeparam>
        /// <typeparam name="TProperty">输出类型，通常表示属性类型。</typeparam>
        /// <param name="expression">表示属性访问器的 Lambda 表达式。</param>
        /// <param name="errorMessage">错误附加信息。</param>
        public static Func<TModel, string> Output<TModel, TProperty>(LambdaExpression expression, string errorMessage = ErrorByExpression)
        {
            // The untyped lambda compiles to a plain Delegate, so TModel only shapes the returned
            // signature and the error text. If m does not fit the lambda's parameter,
            // DynamicInvoke fails and that failure is wrapped below.
            Delegate accessor = expression.Compile();

            return m =>
            {
                object value;
                try
                {
                    // DynamicInvoke wraps exceptions from the lambda body in
                    // TargetInvocationException, so exc.Message below is that wrapper's message.
                    value = accessor.DynamicInvoke(m);
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException(
                        errorMessage + "Error occurred when invoke the Property Accessor (by LmabdaExpression), " +
                        "ModelType:'" + typeof(TModel).FullName + "', " +
                        "accessor:'" + accessor.ToString() + "'" +
                        ",errorMessage:" + exc.Message, exc);
                }

                // Same null rule as the typed overloads: null stays null instead of becoming an
                // empty string.
                if (value == null) return null;
                return Convert.ToString(value);
            };
        }

        /// <summary>
        /// Calls the accessor once and passes m through unchanged, even when it is null, so a
        /// failure on a null model is wrapped like any other.
        /// </summary>
        private static TProperty Invoke<TModel, TProperty>(Func<TModel, TProperty> accessor, TModel m, string errorMessage)
        {
            try
            {
                return accessor(m);
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException(
                    errorMessage + "Error occurred when invoke the Property Accessor, " +
                    "ModelType:'" + typeof(TModel).FullName + "', " +
                    "accessor:'" + accessor.ToString() + "'" +
                    ",errorMessage:" + exc.Message, exc);
            }
        }

        #endregion
    }
}
