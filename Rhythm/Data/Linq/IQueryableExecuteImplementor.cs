/*
 * Declares the contract for running LINQ operators that end a query and return one value (an
 * element, a count, an aggregate or a boolean) instead of a new sequence, with the element type
 * fixed to a reference type T. Every method takes the IQueryable to run against as its first
 * argument, so one implementor can serve many queries over T, and the implementor is itself
 * enumerable over T. The set mirrors the immediate-executing operators of System.Linq.Queryable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    public interface IQueryableExecuteImplementor<T> : IEnumerable<T>, IEnumerable where T : class
    {
        /// <summary>
        /// There are three Aggregate shapes: seedless with T as the accumulator, seeded with any
        /// accumulator type, and seeded with a selector that maps the final accumulator to TResult.
        /// These method-level type parameters are free of the class constraint on T.
        /// </summary>
        T Aggregate(IQueryable<T> source, Expression<Func<T, T, T>> func);
        TAccumulate Aggregate<TAccumulate>(IQueryable<T> source, TAccumulate seed, Expression<Func<TAccumulate, T, TAccumulate>> func);
        TResult Aggregate<TAccumulate, TResult>(IQueryable<T> source, TAccumulate seed, Expression<Func<TAccumulate, T, TAccumulate>> func, Expression<Func<TAccumulate, TResult>> selector);
        bool All(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        bool Any(IQueryable<T> source);
        bool Any(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        /// <summary>
        /// Average and Sum overloads without a selector take sequences of numbers rather than of T,
        /// so they serve queries already projected to numbers. Int and long average to double,
        /// float, double and decimal keep their type, and nullable inputs give nullable results.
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
        /// Selector overloads project each T to a number first and return by the same type mapping.
        /// </summary>
        double Average(IQueryable<T> source, Expression<Func<T, int>> selector);
        float Average(IQueryable<T> source, Expression<Func<T, float>> selector);
        float? Average(IQueryable<T> source, Expression<Func<T, float?>> selector);
        double Average(IQueryable<T> source, Expression<Func<T, long>> selector);
        double? Average(IQueryable<T> source, Expression<Func<T, long?>> selector);
        double Average(IQueryable<T> source, Expression<Func<T, double>> selector);
        double? Average(IQueryable<T> source, Expression<Func<T, double?>> selector);
        decimal Average(IQueryable<T> source, Expression<Func<T, decimal>> selector);
        decimal? Average(IQueryable<T> source, Expression<Func<T, decimal?>> selector);
        double? Average(IQueryable<T> source, Expression<Func<T, int?>> selector);
        bool Contains(IQueryable<T> source, T item);
        bool Contains(IQueryable<T> source, T item, IEqualityComparer<T> comparer);
        int Count(IQueryable<T> source);
        int Count(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        T ElementAt(IQueryable<T> source, int index);
        T ElementAtOrDefault(IQueryable<T> source, int index);
        T First(IQueryable<T> source);
        T First(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        T FirstOrDefault(IQueryable<T> source);
        T FirstOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        T Last(IQueryable<T> source);
        T Last(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        T LastOrDefault(IQueryable<T> source);
        T LastOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        /// <summary>
        /// LongCount returns long for counts above int.MaxValue (2,147,483,647), which Count's int
        /// cannot hold.
        /// </summary>
        long LongCount(IQueryable<T> source);
        long LongCount(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        /// <summary>
        /// Without a selector, Max and Min compare whole T elements; with one, they compare the
        /// projected TResult values.
        /// </summary>
        T Max(IQueryable<T> source);
        TResult Max<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector);
        T Min(IQueryable<T> source);
        TResult Min<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector);
        /// <summary>
        /// SequenceEqual takes its second sequence as the non-generic IEnumerable, so those
        /// elements arrive untyped while source1 stays IQueryable&lt;T&gt;.
        /// </summary>
        bool SequenceEqual(IQueryable<T> source1, System.Collections.IEnumerable source2);
        bool SequenceEqual(IQueryable<T> source1, System.Collections.IEnumerable source2, IEqualityComparer<T> comparer);
        T Single(IQueryable<T> source);
        T Single(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        T SingleOrDefault(IQueryable<T> source);
        T SingleOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate);
        /// <summary>
        /// Sum keeps the input's numeric type, so int sums stay int, unlike Average. The selector
        /// overloads below follow the same rule in no fixed order.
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
        int? Sum(IQueryable<T> source, Expression<Func<T, int?>> selector);
        long Sum(IQueryable<T> source, Expression<Func<T, long>> selector);
        double Sum(IQueryable<T> source, Expression<Func<T, double>> selector);
        long? Sum(IQueryable<T> source, Expression<Func<T, long?>> selector);
        float Sum(IQueryable<T> source, Expression<Func<T, float>> selector);
        int Sum(IQueryable<T> source, Expression<Func<T, int>> selector);
        float? Sum(IQueryable<T> source, Expression<Func<T, float?>> selector);
        decimal? Sum(IQueryable<T> source, Expression<Func<T, decimal?>> selector);
        decimal Sum(IQueryable<T> source, Expression<Func<T, decimal>> selector);
        double? Sum(IQueryable<T> source, Expression<Func<T, double?>> selector);
    }
}
