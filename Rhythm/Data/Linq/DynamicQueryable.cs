/*
 * Exposes a LINQ queryable whose provider intercepts each query operator call. CreateQuery and
 * Execute look up the called method's generic definition in a static map, gather the call's
 * non-source arguments, and invoke the mapped method on a shared proxy built from the two
 * implementors. CreateQuery discards that call's result and wraps the incoming expression in a new
 * queryable, so operators reach the implementors as they are composed, not at enumeration.
 * Enumeration ignores the expression and asks the execute implementor for its enumerator. The
 * static maps are filled by the first provider constructed.
 */
using Rhythm.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm.Data.Linq
{
    public class DynamicQueryable<T> : IOrderedQueryable<T> where T : class
    {
        protected DynamicQueryProvider<T> provider;
        private System.Linq.Expressions.Expression expression;
        public DynamicQueryable(DynamicQueryProvider<T> provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this.provider = provider;
            // A fresh query's expression is a constant holding the queryable itself, which LINQ
            // operators use as the source argument of the first call they build.
            expression = Expression.Constant(this);
        }

        public DynamicQueryable(DynamicQueryProvider<T> provider, System.Linq.Expressions.Expression expression)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            this.provider = provider;
            this.expression = expression;
        }

        public Type ElementType { get { return typeof(T); } }
        public System.Linq.Expressions.Expression Expression { get { return expression; } }
        public IQueryProvider Provider { get { return provider; } }
        /// <summary>
        /// The enumerator comes from the execute implementor and the query expression plays no
        /// part, so any filtering must already have reached the implementors through CreateQuery or
        /// Execute.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return provider.executeimplementor.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return provider.executeimplementor.GetEnumerator();
        }
    }

    public class DynamicQueryProvider<T> : IQueryProvider where T : class
    {
        internal IQueryableCreateQueryImplementor<T> createQueryimplementor;
        internal IQueryableExecuteImplementor<T> executeimplementor;
        internal QueryableProxy<T> createQueryProxy;

        public DynamicQueryProvider(IQueryableCreateQueryImplementor<T> createQueryimplementor, IQueryableExecuteImplementor<T> executeimplementor)
        {
            this.createQueryimplementor = createQueryimplementor;
            this.executeimplementor = executeimplementor;
            this.createQueryProxy = new QueryableProxy<T>(createQueryimplementor, executeimplementor);
            // The maps are static and built only while the create map is still null, so the first
            // provider builds both tables and later ones reuse them.
            if (QueryableMethodMapTable.CreateQueryMethodsMap == null)
            {
                QueryableMethodMapTable.CreateQueryMethodsMap = ClassToClassMethodMapUtility
                           .InitMap(QueryableMethodMapTable.AllSourceMethods, QueryableMethodMapTable.CreateQueryTargetMethods);
                QueryableMethodMapTable.ExecuteMethodsMap = ClassToClassMethodMapUtility
                          .InitMap(QueryableMethodMapTable.AllSourceMethods, QueryableMethodMapTable.ExecuteTargetMethods);
            }
        }

        public IQueryable<TElement> CreateQuery<TElement>(System.Linq.Expressions.Expression expression)
        {
            return (IQueryable<TElement>)CreateQuery(expression);
        }

        private object Process(System.Linq.Expressions.Expression expression, Dictionary<MethodInfo, MethodInfo> map)
        {
            // Only method calls are handled; a bare constant expression, such as the one a fresh
            // queryable carries, is rejected here.
            if (expression is MethodCallExpression m) return Process(m, map);
            else throw new NotSupportedException(string.Format("NotSupported Expression type {0} for expression '${1}'", expression.GetType().FullName, expression));
        }

        private object Process(MethodCallExpression expression, Dictionary<MethodInfo, MethodInfo> map)
        {
            MethodInfo method = expression.Method;
            bool isGeneric = method.IsGenericMethod;
            // Maps are keyed by open generic definitions, so a call such as Where<Customer> is
            // found under Where<TSource>; the mapped target is closed again with the same type
            // arguments before invocation.
            MethodInfo definition = isGeneric ? method.GetGenericMethodDefinition() : method;
            MethodInfo map2info;
            if (!map.TryGetValue(definition, out map2info)) throw new ArgumentException("Count not find method map " + method.ToString(), "expression");

            var arguments = expression.Arguments;
            var parameters = new object[arguments.Count];
            // Argument 0 is the source queryable, so only the remaining arguments are turned into
            // values: for Where(source, predicate) the array becomes [null, value of predicate].
            for (var i = 1; i < arguments.Count; i++)
            {
                parameters[i] = ExpressionUtility.GetValue(arguments[i]);
            }

            parameters[0] = null;
            try
            {
                if (isGeneric) return map2info.MakeGenericMethod(method.GetGenericArguments()).Invoke(createQueryProxy, parameters);
                else return map2info.Invoke(createQueryProxy, parameters);
            }
            catch (TargetInvocationException tie)
            {
                // Reflection wraps exceptions thrown by the target method, and the inner one is
                // rethrown so callers see the implementor's own exception type.
                throw tie.InnerException;
            }
        }

        public IQueryable CreateQuery(System.Linq.Expressions.Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            // The mapped call runs only for its effect on the implementors; its return value is
            // dropped and the incoming expression is kept in the new queryable.
            Process(expression, QueryableMethodMapTable.CreateQueryMethodsMap);
            return new DynamicQueryable<T>(this, expression);
        }

        public TResult Execute<TResult>(System.Linq.Expressions.Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            // Whatever the mapped execute method returns is cast to TResult, so a target whose
            // result type differs from the one the caller expects raises InvalidCastException
            // here.
            return (TResult)Process(expression, QueryableMethodMapTable.ExecuteMethodsMap);
        }

        public object Execute(System.Linq.Expressions.Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            return Process(expression, QueryableMethodMapTable.ExecuteMethodsMap);
        }

    }
}
