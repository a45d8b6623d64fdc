/*
 * Hands out HQL queryables for one repository. Query() wraps a fresh implementor over that
 * repository in a new HqlDynamicQueryable. Each other overload starts from Query() and applies the
 * matching Where overload, so no condition carries over between calls.
 */
using System;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Starts HQL queries over a repository's session; each call begins a new query.
    /// </summary>
    public class QueryableFactory<T> : IQueryableFactory<T> where T : class
    {
        private readonly RepositoryBase<T> repository;

        public QueryableFactory(RepositoryBase<T> repository)
        {
            // A null repository is refused here, not when a query is first built.
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }
            this.repository = repository;
        }

        public HqlDynamicQueryable<T> Query()
        {
            return new HqlDynamicQueryable<T>(new HqlQueryableImplementor<T>(repository));
        }

        public HqlDynamicQueryable<T> Query(AdvancedCriteriaDef criteria)
        {
            return Query().Where(criteria);
        }

        public HqlDynamicQueryable<T> Query(HqlWhereCollection hql)
        {
            return Query().Where(hql);
        }

        public HqlDynamicQueryable<T> Query(string queryString, params object[] parameters)
        {
            return Query().Where(queryString, parameters);
        }

        public HqlDynamicQueryable<T> Query(Expression<Func<T, bool>> expression)
        {
            return Query().Where(expression);
        }
    }
}
