/*
 * Declares LINQ operators as generic methods with their own TSource, so one object can run queries
 * over any element type without being bound to one. Apart from the two AsQueryable conversions,
 * every method takes the IQueryable to run as its first argument and returns one value rather than
 * a sequence, mirroring the immediate-executing operators of System.Linq.Queryable. Unlike
 * IQueryableExecuteImplementor<T>, TSource has no class constraint and the interface is not itself
 * enumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{

    public interface IQueryableExecuteProxy
    {
        /// <summary>
        /// Aggregate type parameters come in the order TSource, TAccumulate, TResult, which callers
        /// naming them explicitly must follow. The seeded forms let the accumulator type differ
        /// from TSource.
        /// </summary>
        TSource Aggregate<TSource>(IQueryable<TSource> source, Expression<Func<TSource, TSource, TSource>> func);
        TAccumulate Aggregate<TSource, TAccumulate>(IQueryable<TSource> source, TAccumulate seed, Expression<Func<TAccumulate, TSource, TAccumulate>> func);
        TResult Aggregate<TSource, TAccumulate, TResult>(IQueryable<TSource> source, TAccumulate seed, Expression<Func<TAccumulate, TSource, TAccumulate>> func, Expression<Func<TAccumulate, TResult>> selector);
        bool All<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        bool Any<TSource>(IQueryable<TSource> source);
        bool Any<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        /// <summary>
        /// AsQueryable is the only pair that takes an IEnumerable instead of an IQueryable and
        /// returns a query rather than a value. The non-generic form yields an untyped IQueryable.
        /// </summary>
        IQueryable AsQueryable(System.Collections.IEnumerable source);
        IQueryable<TElement> AsQueryable<TElement>(IEnumerable<TElement> source);
        /// <summary>
        /// Selectorless Average overloads are non-generic since each fixes its numeric type. Int
        /// and long average to double, other types keep their own, and nullable inputs give
        /// nullable results.
        /// </summary>
        float? Average(IQueryable<float?> source);
        double Average(IQueryable<int> source);
        double? Average(IQueryable<int?> source);
        double Average(IQueryable<long> source);
        double? Average(IQueryable<long?> source);
        float Average(IQueryable<float> source);
        double Average(IQueryable<double> source);
        double? Average(IQueryable<double?> source);
        decimal Average(IQueryable<decimal> source);
        decimal? Average(IQueryable<decimal?> source);
        /// <summary>
        /// Selector overloads are generic in TSource and resolved by the selector's return type;
        /// for example, a lambda returning int? picks the double? overload below, while one
        /// returning decimal picks the decimal one.
        /// </summary>
        double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int>> selector);
        float Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float>> selector);
        float? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float?>> selector);
        double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long>> selector);
        double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long?>> selector);
        double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double>> selector);
        double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double?>> selector);
        decimal Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal>> selector);
        decimal? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal?>> selector);
        double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int?>> selector);
        /// <summary>
        /// The comparer overload of Contains replaces the default equality of TSource when matching
        /// item.
        /// </summary>
        bool Contains<TSource>(IQueryable<TSource> source, TSource item);
        bool Contains<TSource>(IQueryable<TSource> source, TSource item, IEqualityComparer<TSource> comparer);
        int Count<TSource>(IQueryable<TSource> source);
        int Count<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource ElementAt<TSource>(IQueryable<TSource> source, int index);
        TSource ElementAtOrDefault<TSource>(IQueryable<TSource> source, int index);
        TSource First<TSource>(IQueryable<TSource> source);
        TSource First<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource FirstOrDefault<TSource>(IQueryable<TSource> source);
        TSource FirstOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource Last<TSource>(IQueryable<TSource> source);
        TSource Last<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource LastOrDefault<TSource>(IQueryable<TSource> source);
        TSource LastOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        /// <summary>
        /// LongCount returns long for counts above int.MaxValue (2,147,483,647), which Count's int
        /// cannot hold.
        /// </summary>
        long LongCount<TSource>(IQueryable<TSource> source);
        long LongCount<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource Max<TSource>(IQueryable<TSource> source);
        /// <summary>
        /// The selector forms of Max and Min take a separate TResult, so the compared value may
        /// differ from TSource.
        /// </summary>
        TResult Max<TSource, TResult>(IQueryable<TSource> source, Expression<Func<TSource, TResult>> selector);
        TSource Min<TSource>(IQueryable<TSource> source);
        TResult Min<TSource, TResult>(IQueryable<TSource> source, Expression<Func<TSource, TResult>> selector);
        /// <summary>
        /// SequenceEqual here types the second sequence as IEnumerable&lt;TSource&gt;, unlike the
        /// non-generic parameter on IQueryableExecuteImplementor&lt;T&gt;.
        /// </summary>
        bool SequenceEqual<TSource>(IQueryable<TSource> source1, IEnumerable<TSource> source2);
        bool SequenceEqual<TSource>(IQueryable<TSource> source1, IEnumerable<TSource> source2, IEqualityComparer<TSource> comparer);
        TSource Single<TSource>(IQueryable<TSource> source);
        TSource Single<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        TSource SingleOrDefault<TSource>(IQueryable<TSource> source);
        TSource SingleOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate);
        /// <summary>
        /// Sum keeps the input's numeric type, so int sums stay int, unlike Average, which widens
        /// integers to double.
        /// </summary>
        int Sum(IQueryable<int> source);
        int? Sum(IQueryable<int?> source);
        long Sum(IQueryable<long> source);
        long? Sum(IQueryable<long?> source);
        float Sum(IQueryable<float> source);
        float? Sum(IQueryable<float?> source);
        double Sum(IQueryable<double> source);
        double? Sum(IQueryable<double?> source);
        decimal Sum(IQueryable<decimal> source);
        decimal? Sum(IQueryable<decimal?> source);
        /// <summary>
        /// Selector Sum overloads are listed in no type order; each returns its selector's result
        /// type.
        /// </summary>
        int? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int?>> selector);
        long Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long>> selector);
        double Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double>> selector);
        long? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long?>> selector);
        float Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float>> selector);
        int Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int>> selector);
        float? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float?>> selector);
        decimal? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal?>> selector);
        decimal Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal>> selector);
        double? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double?>> selector);
    }

}
