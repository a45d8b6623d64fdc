using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// The query-building counterpart of IQueryableExecuteProxy: the System.Linq.Queryable
    /// operators an HQL query records, each generic in TSource so that one method table serves
    /// every element type.
    /// </summary>
    public interface IQueryableCreateQueryProxy
    {
        IQueryable<TSource> Where<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        IOrderedQueryable<TSource> OrderBy<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector);
        IOrderedQueryable<TSource> OrderBy<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector, IComparer<TKey> comparer);
        IOrderedQueryable<TSource> OrderByDescending<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector);
        IOrderedQueryable<TSource> OrderByDescending<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector, IComparer<TKey> comparer);
        IQueryable<TSource> Skip<TSource>(IQueryable<TSource> source, int count);
        IQueryable<TSource> Take<TSource>(IQueryable<TSource> source, int count);
    }
}
