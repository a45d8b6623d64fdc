/*
 * Typed query contract for entities of T, layered on the untyped IXQueryProvider. Counts,
 * existence checks, single fetches, lists and pages can be driven by expression predicates,
 * identifiers, row ranges, page numbers, or parallel arrays of property names, restrictions, value
 * strings, junctions and orders. Query and Factory hand out queryables that callers can compose
 * further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Linq.Expressions;
using NHibernate.Linq;
using Rhythm.Data.Linq;

namespace Rhythm.Data
{
    public interface IXQueryProvider<T> : IXQueryProvider
          where T : class
    {
        int Count(Expression<Func<T, bool>> predicate);
        bool Exists(Expression<Func<T, bool>> predicate);
        T Get(Expression<Func<T, bool>> predicate);
        T Get(object id);
        IList<T> List();
        IList<T> List(IEnumerable identities);
        IList<T> List(int firstResult, int maxResults);
        IList<T> List(Expression<Func<T, bool>> predicate);
        PaginatedResult<T> PageOf(int page, int pageSize);
        PaginatedResult<T> PageOf(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings, string[] junctions, string[] orders, int page, int pageSize);
        PaginatedResult<T> PageOf(Expression<Func<T, bool>> predicate, int page, int pageSize);
        IQueryable<T> Query();

        /// <summary>
        /// Gets wor creation the linq queryable object.
        /// </summary>
        /// <returns></returns>
        IQueryableFactory<T> Factory { get; }
    }
}
