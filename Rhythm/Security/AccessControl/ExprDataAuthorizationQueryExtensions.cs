namespace Rhythm.Security.AccessControl
{
    using Rhythm.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using NHibernate;

    /// <summary>
    /// 表示一表达式式数据权限查询扩展.
    /// </summary>
    public static class ExprDataAuthorizationQueryExtensions
    {
        /// <summary>
        /// 获取或设置一个值，指示是否禁用权限过滤.
        /// </summary>
        public static bool Disabled { get; set; }

        /// <summary>
        /// 将当前 <see cref = "IEnumerable{T}"/> 转成具有过滤特性的 <see cref = "IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="source">源数据.</param>
        /// <param name="wc">The work context.</param>
        /// <returns>具有过滤特性的 <see cref = "IEnumerable{T}"/>.</returns>
        public static IEnumerable<T> WithAuth<T>(this IEnumerable<T> source, WorkContext wc) where T : class, IFormattable
        {
            // Checked before wc.PrincipalId() is called, so a null context fails with
            // ArgumentNullException naming "wc" rather than failing inside that call.
            if (wc == null)
            {
                throw new ArgumentNullException("wc");
            }

            return WithAuth(source, wc, wc.PrincipalId());
        }

        /// <summary>
        /// 将当前 <see cref = "IEnumerable{T}"/> 转成具有过滤特性的 <see cref = "IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="source">源数据.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>具有过滤特性的 <see cref = "IEnumerable{T}"/>.</returns>
        public static IEnumerable<T> WithAuth<T>(this IEnumerable<T> source, WorkContext wc, string identityId) where T : class, IFormattable
        {
            if (wc == null)
            {
                throw new ArgumentNullException("wc");
            }
            if (identityId == null)
            {
                throw new ArgumentNullException("identityId");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // While filtering is disabled the source comes back unfiltered, and no authorization
            // is resolved at all.
            if (Disabled)
            {
                return source;
            }

            // A null result means no rule could be resolved for this identity. This overload then
            // returns null instead of an empty sequence, so callers must check for null.
            var exp = Resolve<T>(wc, identityId);
            if (exp == null)
            {
                return null;
            }

            Func<T, bool> func;
            // The compiled delegate is stored back on the authorization object, so the expression
            // is compiled once and reused on later calls. The cast assumes the stored expression
            // is an Expression<Func<T, bool>>.
            if (exp.ExpressionDelegate == null)
            {
                func = (Func<T, bool>)(exp.ExpressionDelegate = exp.Expression.Compile());
            }
            else
            {
                func = (Func<T, bool>)exp.ExpressionDelegate;
            }

            // Where is deferred, so the predicate runs only when the result is enumerated.
            return source.Where(func);
        }

        /// <summary>
        /// 将当前 <see cref = "IRepository{T}"/> 转成具有过滤特性的 <see cref = "IList{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>具有过滤特性的 <see cref = "IList{T}"/>.</returns>
        public static IList<T> ListWithAuth<T>(this IRepository<T> query, WorkContext wc, string identityId) where T : class, IFormattable
        {
            // Unlike the IEnumerable overload, this one does not check its arguments before
            // resolving.
            if (Disabled)
            {
                return query.List();
            }

            var exp = Resolve<T>(wc, identityId);
            // With no resolved rule this returns null, not an empty list, and no query is run.
            if (exp == null)
            {
                return null;
            }

            // The expression is handed to the repository rather than compiled, so the filter can
            // be applied inside the query itself.
            return query.List((Expression<Func<T, bool>>)exp.Expression);
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref = "IRepository{T}"/> 转成具有过滤特性的 <see cref = "IList{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="user">The user.</param>
        /// <returns>具有过滤特性的 <see cref = "IList{T}"/>.</returns>
        public static IList<T> ListWithAuth<T>(this IRepository<T> query, WorkContext wc, User user) where T : class, IFormattable
        {
            return query.ListWithAuth(wc, user.PrincipalId());
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref = "IRepository{T}"/> 转成具有过滤特性的 <see cref = "IList{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <returns>具有过滤特性的 <see cref = "IList{T}"/>.</returns>
        public static IList<T> ListWithAuth<T>(this IRepository<T> query, WorkContext wc) where T : class, IFormattable
        {
            return query.ListWithAuth(wc, wc.PrincipalId());
        }

        /// <summary>
        /// 将当前 <see cref = "IQueryable{T}"/> 转成具有过滤特性的 <see cref = "IQueryable{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>具有过滤特性的 <see cref = "IQueryable{T}"/>.</returns>
        public static IQueryable<T> WithAuth<T>(this IQueryable<T> query, WorkContext wc, string identityId) where T : class, IFormattable
        {
            if (Disabled)
            {
                return query;
            }

            var exp = Resolve<T>(wc, identityId);
            // With no resolved rule the query matches nothing. It is still a composable
            // IQueryable, unlike the null returned by the list and enumerable overloads.
            if (exp == null)
            {
                return query.Where(x => false);
            }

            return query.Where((Expression<Func<T, bool>>)exp.Expression);
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref = "IQueryable{T}"/> 转成具有过滤特性的 <see cref = "IQueryable{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="user">The user.</param>
        /// <returns>具有过滤特性的 <see cref = "IQueryable{T}"/>.</returns>
        public static IQueryable<T> WithAuth<T>(this IQueryable<T> query, WorkContext wc, User user) where T : class, IFormattable
        {
            return query.WithAuth(wc, user.PrincipalId());
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref = "IQueryable{T}"/> 转成具有过滤特性的 <see cref = "IQueryable{T}"/>.
        /// </summary>
        /// <typeparam name = "T">查询数据类型.</typeparam>
        /// <param name="query">T 查询.</param>
        /// <param name="wc">The work context.</param>
        /// <returns>具有过滤特性的 <see cref = "IQueryable{T}"/>.</returns>
        public static IQueryable<T> WithAuth<T>(this IQueryable<T> query, WorkContext wc) where T : class, IFormattable
        {
            return query.WithAuth(wc, wc.PrincipalId());
        }

        /// <summary>
        /// 将当前 <see cref="IQueryOver{T}"/> 转成具有过滤特性的 <see cref="IQueryOver{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="IQueryOver{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>具有过滤特性的 <see cref="IQueryOver{T}"/>.</returns>
        public static IQueryOver<T, T> WithAuth<T>(this IQueryOver<T, T> query, WorkContext wc, string identityId) where T : class, IFormattable
        {
            if (Disabled)
            {
                return query;
            }

            var exp = Resolve<T>(wc, identityId);
            if (exp == null)
            {
                // The "1=2" criterion makes the query return no rows when no rule resolves. The
                // query is changed in place and also returned.
                query.And(new NHibernate.Criterion.SQLCriterion(new NHibernate.SqlCommand.SqlString("1=2"), new object[0], new NHibernate.Type.IType[0]));
            }
            else
            {
                query.And((Expression<Func<T, bool>>)exp.Expression);
            }

            return query;
        }

        /// <summary>
        /// 将当前 <see cref="ExtentedCriteriaQuery{T}"/> 转成具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="ExtentedCriteriaQuery{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.</returns>
        public static ExtentedCriteriaQuery<T> WithAuth<T>(this ExtentedCriteriaQuery<T> query, WorkContext wc, string identityId) where T : class, IFormattable
        {
            if (Disabled)
            {
                return query;
            }

            var exp = Resolve<T>(wc, identityId);
            if (exp == null)
            {
                // Same deny-all criterion as the IQueryOver overload: with no rule resolved, no
                // rows are returned.
                query.And(new NHibernate.Criterion.SQLCriterion(new NHibernate.SqlCommand.SqlString("1=2"), new object[0], new NHibernate.Type.IType[0]));
            }
            else
            {
                query.And((Expression<Func<T, bool>>)exp.Expression);
            }

            return query;
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref="IQueryOver{T}"/> 转成具有过滤特性的 <see cref="IQueryOver{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="IQueryOver{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="user">The user.</param>
        /// <returns>具有过滤特性的 <see cref="IQueryOver{T}"/>.</returns>
        public static IQueryOver<T, T> WithAuth<T>(this IQueryOver<T, T> query, WorkContext wc, User user) where T : class, IFormattable
        {
            return query.WithAuth(wc, user.PrincipalId());
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref="ExtentedCriteriaQuery{T}"/> 转成具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="ExtentedCriteriaQuery{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <param name="user">The user.</param>
        /// <returns>具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.</returns>
        public static ExtentedCriteriaQuery<T> WithAuth<T>(this ExtentedCriteriaQuery<T> query, WorkContext wc, User user) where T : class, IFormattable
        {
            return query.WithAuth(wc, user.PrincipalId());
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref="IQueryOver{T}"/> 转成具有过滤特性的 <see cref="IQueryOver{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="IQueryOver{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <returns>具有过滤特性的 <see cref="IQueryOver{T}"/>.</returns>
        public static IQueryOver<T, T> WithAuth<T>(this IQueryOver<T, T> query, WorkContext wc) where T : class, IFormattable
        {
            return query.WithAuth(wc, wc.PrincipalId());
        }

        /// <summary>
        /// 自动获取当前局部上下文的用户标识和身份，并将当前 <see cref="ExtentedCriteriaQuery{T}"/> 转成具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.
        /// </summary>
        /// <typeparam name="T">查询数据类型.</typeparam>
        /// <param name="query">当前 <see cref="ExtentedCriteriaQuery{T}"/>.</param>
        /// <param name="wc">The work context.</param>
        /// <returns>具有过滤特性的 <see cref="ExtentedCriteriaQuery{T}"/>.</returns>
        public static ExtentedCriteriaQuery<T> WithAuth<T>(this ExtentedCriteriaQuery<T> query, WorkContext wc) where T : class, IFormattable
        {
            return query.WithAuth(wc, wc.PrincipalId());
        }

        /// <summary>
        /// Resolves the manager from the default container on every call and always asks for
        /// Read&lt;T&gt;. Every overload here therefore filters for read access only.
        /// </summary>
        private static ExprDataAuthorization Resolve<T>(WorkContext wc, string id) where T : class, IFormattable
        {
            return IoC.Default.Resolve<AccessControlManager<ExprDataAuthorization>>().Process<T>(id, new Read<T>(), wc);
        }
    }
}
