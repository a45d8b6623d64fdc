/*
 * Bridges Queryable operators, reached through reflection with their own generic arguments, to the
 * T-specific implementor interfaces. Query-building operators and both AsQueryable overloads go to
 * the create-query implementor; all other operators go to the execute implementor. Every argument
 * typed in TSource is recast to its T form through object, because the compiler cannot prove
 * TSource is T. If TSource is not T at run time, the cast throws InvalidCastException. Results
 * typed in TSource are cast back the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Reflection target of the mapped System.Linq.Queryable operators: each method has the
    /// operator's generic signature and forwards to the implementors of T. TSource is always T
    /// here, because the queryable the operator ran on is a DynamicQueryable&lt;T&gt;.
    /// </summary>
    public class QueryableProxy<T> : IQueryableCreateQueryProxy, IQueryableExecuteProxy where T : class
    {
        /// <summary>
        /// Neither implementor is checked for null. A null one fails with NullReferenceException
        /// only when a method that uses it is called.
        /// </summary>
        private readonly IQueryableCreateQueryImplementor<T> createQueryimplementor;
        private readonly IQueryableExecuteImplementor<T> executeimplementor;

        public QueryableProxy(IQueryableCreateQueryImplementor<T> createQueryimplementor, IQueryableExecuteImplementor<T> executeimplementor)
        {
            this.createQueryimplementor = createQueryimplementor;
            this.executeimplementor = executeimplementor;
        }

        #region IQueryableCreateQueryProxy

        /// <summary>
        /// The predicate is recast from Expression&lt;Func&lt;TSource,bool&gt;&gt; to
        /// Expression&lt;Func&lt;T,bool&gt;&gt;. The implementor's result is then cast back through
        /// object to IQueryable&lt;TSource&gt;.
        /// </summary>
        public IQueryable<TSource> Where<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (IQueryable<TSource>)(object)createQueryimplementor.Where((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// TKey stays generic and passes through, so the key type the caller chose reaches the
        /// implementor. The result is cast straight to IOrderedQueryable&lt;TSource&gt; without
        /// object, which is an interface conversion checked at run time.
        /// </summary>
        public IOrderedQueryable<TSource> OrderBy<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            return (IOrderedQueryable<TSource>)createQueryimplementor.OrderBy<TKey>((IQueryable<T>)(object)source, (Expression<Func<T, TKey>>)(object)keySelector);
        }

        /// <summary>
        /// The comparer's type mentions only TKey, so it passes uncast. The method map tells this
        /// overload from the two-argument one by parameter count.
        /// </summary>
        public IOrderedQueryable<TSource> OrderBy<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector, IComparer<TKey> comparer)
        {
            return (IOrderedQueryable<TSource>)createQueryimplementor.OrderBy<TKey>((IQueryable<T>)(object)source, (Expression<Func<T, TKey>>)(object)keySelector, comparer);
        }

        /// <summary>
        /// Same casts as OrderBy. Only the implementor method differs, so the sort direction is
        /// fixed by which Queryable operator the caller used.
        /// </summary>
        public IOrderedQueryable<TSource> OrderByDescending<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            return (IOrderedQueryable<TSource>)createQueryimplementor.OrderByDescending<TKey>((IQueryable<T>)(object)source, (Expression<Func<T, TKey>>)(object)keySelector);
        }

        public IOrderedQueryable<TSource> OrderByDescending<TSource, TKey>(IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector, IComparer<TKey> comparer)
        {
            return (IOrderedQueryable<TSource>)createQueryimplementor.OrderByDescending<TKey>((IQueryable<T>)(object)source, (Expression<Func<T, TKey>>)(object)keySelector, comparer);
        }

        /// <summary>
        /// The count is forwarded with no range check here, so a negative value reaches the
        /// implementor as it is.
        /// </summary>
        public IQueryable<TSource> Skip<TSource>(IQueryable<TSource> source, int count)
        {
            return (IQueryable<TSource>)(object)createQueryimplementor.Skip((IQueryable<T>)(object)source, count);
        }

        /// <summary>
        /// Take mirrors Skip: only the source is recast, and a count such as 20 for a page of
        /// twenty rows passes unchanged.
        /// </summary>
        public IQueryable<TSource> Take<TSource>(IQueryable<TSource> source, int count)
        {
            return (IQueryable<TSource>)(object)createQueryimplementor.Take((IQueryable<T>)(object)source, count);
        }

        #endregion

        #region IQueryableExecuteProxy

        /// <summary>
        /// The seedless Aggregate folds T into T. The function is recast to
        /// Expression&lt;Func&lt;T,T,T&gt;&gt;, and its T result is cast back to TSource.
        /// </summary>
        public TSource Aggregate<TSource>(IQueryable<TSource> source, Expression<Func<TSource, TSource, TSource>> func)
        {
            return (TSource)(object)executeimplementor.Aggregate((IQueryable<T>)(object)source, (Expression<Func<T, T, T>>)(object)func);
        }

        /// <summary>
        /// TAccumulate has no TSource in it, so the seed and the result pass without casts. Only
        /// the source position of the function's signature is rewritten to T.
        /// </summary>
        public TAccumulate Aggregate<TSource, TAccumulate>(IQueryable<TSource> source, TAccumulate seed, Expression<Func<TAccumulate, TSource, TAccumulate>> func)
        {
            return executeimplementor.Aggregate<TAccumulate>((IQueryable<T>)(object)source, seed, (Expression<Func<TAccumulate, T, TAccumulate>>)(object)func);
        }

        /// <summary>
        /// The selector maps the accumulator to the result and never sees TSource. It is forwarded
        /// as given, together with both type arguments.
        /// </summary>
        public TResult Aggregate<TSource, TAccumulate, TResult>(IQueryable<TSource> source, TAccumulate seed, Expression<Func<TAccumulate, TSource, TAccumulate>> func, Expression<Func<TAccumulate, TResult>> selector)
        {
            return executeimplementor.Aggregate<TAccumulate, TResult>((IQueryable<T>)(object)source, seed, (Expression<Func<TAccumulate, T, TAccumulate>>)(object)func, selector);
        }

        /// <summary>
        /// The bool result needs no cast; only the source and predicate are recast.
        /// </summary>
        public bool All<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return executeimplementor.All((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// Any with and without a predicate reach distinct implementor methods, and the map pairs
        /// each with its Queryable overload by parameter count.
        /// </summary>
        public bool Any<TSource>(IQueryable<TSource> source)
        {
            return executeimplementor.Any((IQueryable<T>)(object)source);
        }

        public bool Any<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return executeimplementor.Any((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// The non-generic AsQueryable has nothing to recast. It goes to the create-query
        /// implementor even though it sits among the execute methods.
        /// </summary>
        public IQueryable AsQueryable(System.Collections.IEnumerable source)
        {
            return createQueryimplementor.AsQueryable(source);
        }

        /// <summary>
        /// TElement is this method's own type parameter, not T, so the sequence passes uncast. The
        /// map still pairs it with Queryable's overload by generic position 0.
        /// </summary>
        public IQueryable<TElement> AsQueryable<TElement>(IEnumerable<TElement> source)
        {
            return createQueryimplementor.AsQueryable<TElement>(source);
        }

        /// <summary>
        /// These selector-less overloads take a queryable of numbers, not of T, so the source is
        /// forwarded uncast. The map matches each one exactly: IQueryable&lt;float?&gt; equals
        /// IQueryable&lt;float?&gt; through the same definition and the same argument.
        /// </summary>
        public float? Average(IQueryable<float?> source)
        {
            return executeimplementor.Average(source);
        }

        /// <summary>
        /// The int overload returns double, so a mean such as 1.5 from 1 and 2 can be represented.
        /// The value itself comes from the implementor.
        /// </summary>
        public double Average(IQueryable<int> source)
        {
            return executeimplementor.Average(source);
        }

        public double? Average(IQueryable<int?> source)
        {
            return executeimplementor.Average(source);
        }

        /// <summary>
        /// Like int, long widens to double. float keeps float, and decimal keeps decimal.
        /// </summary>
        public double Average(IQueryable<long> source)
        {
            return executeimplementor.Average(source);
        }

        public double? Average(IQueryable<long?> source)
        {
            return executeimplementor.Average(source);
        }

        public float Average(IQueryable<float> source)
        {
            return executeimplementor.Average(source);
        }

        public double Average(IQueryable<double> source)
        {
            return executeimplementor.Average(source);
        }

        public double? Average(IQueryable<double?> source)
        {
            return executeimplementor.Average(source);
        }

        /// <summary>
        /// decimal keeps its own type as the result rather than widening to double.
        /// </summary>
        public decimal Average(IQueryable<decimal> source)
        {
            return executeimplementor.Average(source);
        }

        public decimal? Average(IQueryable<decimal?> source)
        {
            return executeimplementor.Average(source);
        }

        /// <summary>
        /// With a selector the source is of T again, so the source and selector are both recast.
        /// The selector's result type picks the overload: x =&gt; x.Age of type int lands here and
        /// returns double.
        /// </summary>
        public double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, int>>)(object)selector);
        }

        /// <summary>
        /// A float selector returns float, not double, matching the selector-less float overload.
        /// </summary>
        public float Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, float>>)(object)selector);
        }

        public float? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float?>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, float?>>)(object)selector);
        }

        public double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, long>>)(object)selector);
        }

        public double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long?>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, long?>>)(object)selector);
        }

        public double Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, double>>)(object)selector);
        }

        public double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double?>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, double?>>)(object)selector);
        }

        public decimal Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, decimal>>)(object)selector);
        }

        public decimal? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, decimal?>>)(object)selector);
        }

        /// <summary>
        /// This int? overload is listed after the decimal ones. Pairing is by signature, so the
        /// order of methods in this class has no effect.
        /// </summary>
        public double? Average<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int?>> selector)
        {
            return executeimplementor.Average((IQueryable<T>)(object)source, (Expression<Func<T, int?>>)(object)selector);
        }

        /// <summary>
        /// The item is recast to T through object. A null item stays null, which the class
        /// constraint on T allows.
        /// </summary>
        public bool Contains<TSource>(IQueryable<TSource> source, TSource item)
        {
            return executeimplementor.Contains((IQueryable<T>)(object)source, (T)(object)item);
        }

        /// <summary>
        /// The comparer is recast along with the source; the cast succeeds when the object is
        /// usable as IEqualityComparer&lt;T&gt;.
        /// </summary>
        public bool Contains<TSource>(IQueryable<TSource> source, TSource item, IEqualityComparer<TSource> comparer)
        {
            return executeimplementor.Contains((IQueryable<T>)(object)source, (T)(object)item, (IEqualityComparer<T>)(object)comparer);
        }

        /// <summary>
        /// Count returns int; LongCount below is the 64-bit form. Both come with and without a
        /// predicate.
        /// </summary>
        public int Count<TSource>(IQueryable<TSource> source)
        {
            return executeimplementor.Count((IQueryable<T>)(object)source);
        }

        public int Count<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return executeimplementor.Count((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// The index is forwarded unchanged, and the element comes back as T and is cast to
        /// TSource. ElementAtOrDefault differs only in the implementor method it calls.
        /// </summary>
        public TSource ElementAt<TSource>(IQueryable<TSource> source, int index)
        {
            return (TSource)(object)executeimplementor.ElementAt((IQueryable<T>)(object)source, index);
        }

        public TSource ElementAtOrDefault<TSource>(IQueryable<TSource> source, int index)
        {
            return (TSource)(object)executeimplementor.ElementAtOrDefault((IQueryable<T>)(object)source, index);
        }

        /// <summary>
        /// First, Last, Single and their OrDefault forms share one shape. Each recasts the source
        /// and any predicate, calls the implementor method of the same name, and casts the T result
        /// back. A null from the OrDefault forms passes the cast as null.
        /// </summary>
        public TSource First<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.First((IQueryable<T>)(object)source);
        }

        public TSource First<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.First((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        public TSource FirstOrDefault<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.FirstOrDefault((IQueryable<T>)(object)source);
        }

        public TSource FirstOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.FirstOrDefault((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// Last follows the same shape as First, ending at the implementor's own Last methods.
        /// </summary>
        public TSource Last<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.Last((IQueryable<T>)(object)source);
        }

        public TSource Last<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.Last((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        public TSource LastOrDefault<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.LastOrDefault((IQueryable<T>)(object)source);
        }

        public TSource LastOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.LastOrDefault((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// The long result passes uncast; only the source, and the predicate in the second
        /// overload, are recast.
        /// </summary>
        public long LongCount<TSource>(IQueryable<TSource> source)
        {
            return executeimplementor.LongCount((IQueryable<T>)(object)source);
        }

        public long LongCount<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return executeimplementor.LongCount((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// Without a selector, Max and Min compare the elements themselves and return one as T,
        /// which is cast back to TSource.
        /// </summary>
        public TSource Max<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.Max((IQueryable<T>)(object)source);
        }

        /// <summary>
        /// With a selector, TResult is the selector's own result type, so the result returns
        /// uncast. For example, x =&gt; x.Price yields the price's type, and only the source and
        /// selector are rewritten.
        /// </summary>
        public TResult Max<TSource, TResult>(IQueryable<TSource> source, Expression<Func<TSource, TResult>> selector)
        {
            return executeimplementor.Max<TResult>((IQueryable<T>)(object)source, (Expression<Func<T, TResult>>)(object)selector);
        }

        /// <summary>
        /// Min mirrors Max in both overloads; only the implementor method differs.
        /// </summary>
        public TSource Min<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.Min((IQueryable<T>)(object)source);
        }

        public TResult Min<TSource, TResult>(IQueryable<TSource> source, Expression<Func<TSource, TResult>> selector)
        {
            return executeimplementor.Min<TResult>((IQueryable<T>)(object)source, (Expression<Func<T, TResult>>)(object)selector);
        }

        /// <summary>
        /// Only the first sequence is the proxied queryable. The second, an
        /// IEnumerable&lt;TSource&gt;, is recast to IEnumerable&lt;T&gt; and handed over with it.
        /// </summary>
        public bool SequenceEqual<TSource>(IQueryable<TSource> source1, IEnumerable<TSource> source2)
        {
            return executeimplementor.SequenceEqual((IQueryable<T>)(object)source1, (IEnumerable<T>)(object)source2);
        }

        /// <summary>
        /// The comparer is recast like both sequences, so all three reach the implementor in their
        /// T form.
        /// </summary>
        public bool SequenceEqual<TSource>(IQueryable<TSource> source1, IEnumerable<TSource> source2, IEqualityComparer<TSource> comparer)
        {
            return executeimplementor.SequenceEqual((IQueryable<T>)(object)source1, (IEnumerable<T>)(object)source2, (IEqualityComparer<T>)(object)comparer);
        }

        /// <summary>
        /// Single keeps the shape of First; any error for a count other than one comes from the
        /// implementor.
        /// </summary>
        public TSource Single<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.Single((IQueryable<T>)(object)source);
        }

        public TSource Single<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.Single((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        public TSource SingleOrDefault<TSource>(IQueryable<TSource> source)
        {
            return (TSource)(object)executeimplementor.SingleOrDefault((IQueryable<T>)(object)source);
        }

        public TSource SingleOrDefault<TSource>(IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
        {
            return (TSource)(object)executeimplementor.SingleOrDefault((IQueryable<T>)(object)source, (Expression<Func<T, bool>>)(object)predicate);
        }

        /// <summary>
        /// Like the selector-less Average overloads, these take a queryable of numbers and forward
        /// it uncast. Unlike Average, each Sum returns its own element type, such as int for
        /// IQueryable&lt;int&gt;.
        /// </summary>
        public int Sum(IQueryable<int> source)
        {
            return executeimplementor.Sum(source);
        }

        public int? Sum(IQueryable<int?> source)
        {
            return executeimplementor.Sum(source);
        }

        public long Sum(IQueryable<long> source)
        {
            return executeimplementor.Sum(source);
        }

        public long? Sum(IQueryable<long?> source)
        {
            return executeimplementor.Sum(source);
        }

        public float Sum(IQueryable<float> source)
        {
            return executeimplementor.Sum(source);
        }

        public float? Sum(IQueryable<float?> source)
        {
            return executeimplementor.Sum(source);
        }

        public double Sum(IQueryable<double> source)
        {
            return executeimplementor.Sum(source);
        }

        public double? Sum(IQueryable<double?> source)
        {
            return executeimplementor.Sum(source);
        }

        public decimal Sum(IQueryable<decimal> source)
        {
            return executeimplementor.Sum(source);
        }

        public decimal? Sum(IQueryable<decimal?> source)
        {
            return executeimplementor.Sum(source);
        }

        /// <summary>
        /// With a selector, the selector's result type picks the overload and is also the return
        /// type. For example, x =&gt; x.Count of type int? returns int?, and the source and
        /// selector are recast to T.
        /// </summary>
        public int? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int?>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, int?>>)(object)selector);
        }

        public long Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, long>>)(object)selector);
        }

        public double Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, double>>)(object)selector);
        }

        public long? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, long?>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, long?>>)(object)selector);
        }

        public float Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, float>>)(object)selector);
        }

        /// <summary>
        /// The int selector overload returns int, not a wider type.
        /// </summary>
        public int Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, int>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, int>>)(object)selector);
        }

        public float? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, float?>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, float?>>)(object)selector);
        }

        public decimal? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, decimal?>>)(object)selector);
        }

        public decimal Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, decimal>>)(object)selector);
        }

        /// <summary>
        /// The double? selector overload completes the set; each selector result type appears once,
        /// in nullable and non-nullable forms.
        /// </summary>
        public double? Sum<TSource>(IQueryable<TSource> source, Expression<Func<TSource, double?>> selector)
        {
            return executeimplementor.Sum((IQueryable<T>)(object)source, (Expression<Func<T, double?>>)(object)selector);
        }

        #endregion
    }
}
