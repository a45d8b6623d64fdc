/*
 * Declares five ways to open an HqlDynamicQueryable<T>: with no argument, an HqlWhereCollection, a
 * boolean lambda expression, an AdvancedCriteriaDef, or a string plus params parameters.
 */
using System;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    public interface IQueryableFactory<T> where T : class
    {
        HqlDynamicQueryable<T> Query();
        HqlDynamicQueryable<T> Query(HqlWhereCollection hql);
        HqlDynamicQueryable<T> Query(Expression<Func<T, bool>> expression);
        HqlDynamicQueryable<T> Query(AdvancedCriteriaDef criteria);
        HqlDynamicQueryable<T> Query(string queryString, params object[] parameters);
    }
}
