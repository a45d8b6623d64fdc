/*
 * Creates HqlDynamicQueryable<T> instances, either unfiltered or seeded with advanced criteria, an
 * HQL where collection, an HQL string with parameters, or a LINQ predicate.
 */
using System;
using Rhythm.Collections;
using System.Linq.Expressions;
using Rhythm.Data.Linq;

namespace Rhythm.Data.Linq
{
    public interface IQueryableFactory<T> where T : class
    {
        HqlDynamicQueryable<T> Query();
        HqlDynamicQueryable<T> Query(AdvancedCriteriaDef criteria);
        HqlDynamicQueryable<T> Query(HqlWhereCollection hql);
        HqlDynamicQueryable<T> Query(string queryString, params object[] parameters);
        HqlDynamicQueryable<T> Query(Expression<Func<T, bool>> expression);
    }
}
