using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq {

	public interface IQueryableCreateQueryImplementor<T> where T : class  {

		/// <summary>
		/// Converts a non-generic IEnumerable to IQueryable.
		/// </summary>
		/// <param name="source">The non-generic IEnumerable.</param>
		/// <returns>An IQueryable that represents the source non-generic IEnumerable.</returns>
		IQueryable AsQueryable(IEnumerable source);

		/// <summary>
		/// Converts a generic IEnumerable to IQueryable.
		/// </summary>
		/// <typeparam name="TElement">The type of the elements of the source.</typeparam>
	    /// <param name="source">The generic IEnumerable.</param>
		/// <returns>An IQueryable that represents the source generic IEnumerable.</returns>
	    IQueryable<TElement> AsQueryable<TElement>(IEnumerable<TElement> source);

		/// <summary>
		/// Performs the Cast method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The data type to result as.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <returns>An IQueryable that represents the result of the Cast method.</returns>
	    IQueryable<TResult> Cast<TResult>(IQueryable source);

		/// <summary>
		/// Performs the Concat method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <returns>An IQueryable that represents the result of the Concat method.</returns>
		IQueryable<T> Concat(IQueryable<T> source1, IEnumerable source2);

		/// <summary>
		/// Performs the DefaultIfEmpty method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <returns>An IQueryable that represents the result of the DefaultIfEmpty method.</returns>
		IQueryable<T> DefaultIfEmpty(IQueryable<T> source);

		/// <summary>
		/// Performs the DefaultIfEmpty method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="defaultValue">the default value of the element.</param>
		/// <returns>An IQueryable that represents the result of the DefaultIfEmpty method.</returns>
		IQueryable<T> DefaultIfEmpty(IQueryable<T> source, T defaultValue);

		/// <summary>
		/// Performs the Distinct method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <returns>An IQueryable that represents the result of the Distinct method.</returns>
		IQueryable<T> Distinct(IQueryable<T> source);

		/// <summary>
		/// Performs the Distinct method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>)</param>
		/// <returns>An IQueryable that represents the result of the Distinct method.</returns>
		IQueryable<T> Distinct(IQueryable<T> source, IEqualityComparer<T> comparer);

		/// <summary>
		/// Performs the Except method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>)</param>
		/// <returns>An IQueryable that represents the result of the Except method.</returns>
		IQueryable<T> Except(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer);

		/// <summary>
		/// Performs the Except method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <returns>An IQueryable that represents the result of the Except method.</returns>
		IQueryable<T> Except(IQueryable<T> source1, IEnumerable source2);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<IGrouping<TKey, T>> GroupBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<IGrouping<TKey, T>> GroupBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TElement">The element data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="elementSelector">The elementSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<IGrouping<TKey, TElement>> GroupBy<TKey, TElement>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<TResult> GroupBy<TKey, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<TKey, IEnumerable, TResult>> resultSelector);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TElement">The element data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="elementSelector">The elementSelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<IGrouping<TKey, TElement>> GroupBy<TKey, TElement>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<TResult> GroupBy<TKey, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<TKey, IEnumerable, TResult>> resultSelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TElement">The element data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="elementSelector">The elementSelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="IGrouping{TKey, TElement}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<TResult> GroupBy<TKey, TElement, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector);

		/// <summary>
		/// Performs the GroupBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TElement">The element data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="elementSelector">The elementSelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="IGrouping{TKey, TElement}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupBy method.</returns>
		IQueryable<TResult> GroupBy<TKey, TElement, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the GroupJoin method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TOuter">The outer data type.</typeparam>
		/// <typeparam name="TInner">The inner data type.</typeparam>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="outer">The outer IQueryable.</param>
		/// <param name="inner">The inner IEnumerable.</param>
		/// <param name="outerKeySelector">The outerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="innerKeySelector">The innerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupJoin method.</returns>
		IQueryable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector);

		/// <summary>
		/// Performs the GroupJoin method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TOuter">The outer data type.</typeparam>
		/// <typeparam name="TInner">The inner data type.</typeparam>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="outer">The outer IQueryable.</param>
		/// <param name="inner">The inner IEnumerable.</param>
		/// <param name="outerKeySelector">The outerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="innerKeySelector">The innerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the GroupJoin method.</returns>
		IQueryable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the Intersect method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <returns>An IQueryable that represents the result of the Intersect method.</returns>
		IQueryable<T> Intersect(IQueryable<T> source1, IEnumerable source2);

		/// <summary>
		/// Performs the Intersect method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Intersect method.</returns>
		IQueryable<T> Intersect(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer);

		/// <summary>
		/// Performs the Join method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TOuter">The outer data type.</typeparam>
		/// <typeparam name="TInner">The inner data type.</typeparam>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="outer">The outer IQueryable.</param>
		/// <param name="inner">The inner IEnumerable.</param>
		/// <param name="outerKeySelector">The outerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="innerKeySelector">The innerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Join method.</returns>
		IQueryable<TResult> Join<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, TInner, TResult>> resultSelector);

		/// <summary>
		/// Performs the Join method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TOuter">The outer data type.</typeparam>
		/// <typeparam name="TInner">The inner data type.</typeparam>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="outer">The outer IQueryable.</param>
		/// <param name="inner">The inner IEnumerable.</param>
		/// <param name="outerKeySelector">The outerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="innerKeySelector">The innerKeySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Join method.</returns>
		IQueryable<TResult> Join<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, TInner, TResult>> resultSelector, IEqualityComparer<TKey> comparer);

		/// <summary>
		/// Performs the OfType method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <returns>An IQueryable that represents the result of the OfType method.</returns>
		IQueryable<TResult> OfType<TResult>(IQueryable source);

		/// <summary>
		/// Performs the OrderBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the OrderBy method.</returns>
		IOrderedQueryable OrderBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector);

		/// <summary>
		/// Performs the OrderBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IComparer{TKey}"/>).</param>
		/// <returns>An IQueryable that represents the result of the OrderBy method.</returns>
		IOrderedQueryable OrderBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, IComparer<TKey> comparer);

		/// <summary>
		/// Performs the OrderByDescending method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the OrderByDescending method.</returns>
		IOrderedQueryable OrderByDescending<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector);

		/// <summary>
		/// Performs the OrderByDescending method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IComparer{TKey}"/>).</param>
		/// <returns>An IQueryable that represents the result of the OrderByDescending method.</returns>
		IOrderedQueryable OrderByDescending<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector, IComparer<TKey> comparer);

		/// <summary>
		/// Performs the Reverse method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <returns>An IQueryable that represents the result of the Reverse method.</returns>
		IQueryable<T> Reverse(IQueryable<T> source);

		/// <summary>
		/// Performs the Select method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="selector">The selector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Select method.</returns>
		IQueryable<TResult> Select<TResult>(IQueryable<T> source, Expression<Func<T, int, TResult>> selector);

		/// <summary>
		/// Performs the Select method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="selector">The selector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Select method.</returns>
		IQueryable<TResult> Select<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector);

		/// <summary>
		/// Performs the SelectMany method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="selector">The selector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SelectMany method.</returns>
		IQueryable<TResult> SelectMany<TResult>(IQueryable<T> source, Expression<Func<T, int, IEnumerable<TResult>>> selector);

		/// <summary>
		/// Performs the SelectMany method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="selector">The selector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SelectMany method.</returns>
		IQueryable<TResult> SelectMany<TResult>(IQueryable<T> source, Expression<Func<T, IEnumerable<TResult>>> selector);

		/// <summary>
		/// Performs the SelectMany method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TCollection">The collection data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="collectionSelector">The collectionSelector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SelectMany method.</returns>
		IQueryable<TResult> SelectMany<TCollection, TResult>(IQueryable<T> source, Expression<Func<T, int, IEnumerable<TCollection>>> collectionSelector, Expression<Func<T, TCollection, TResult>> resultSelector);

		/// <summary>
		/// Performs the SelectMany method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TCollection">The collection data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="collectionSelector">The collectionSelector expression(<see cref="IEnumerable{T}"/>).</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SelectMany method.</returns>
		IQueryable<TResult> SelectMany<TCollection, TResult>(IQueryable<T> source, Expression<Func<T, IEnumerable<TCollection>>> collectionSelector, Expression<Func<T, TCollection, TResult>> resultSelector);

		/// <summary>
		/// Performs the Skip method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="count">The count.</param>
		/// <returns>An IQueryable that represents the result of the Skip method.</returns>
		IQueryable<T> Skip(IQueryable<T> source, int count);

		/// <summary>
		/// Performs the SkipWhile method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SkipWhile method.</returns>
		IQueryable<T> SkipWhile(IQueryable<T> source, Expression<Func<T, int, bool>> predicate);

		/// <summary>
		/// Performs the SkipWhile method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the SkipWhile method.</returns>
		IQueryable<T> SkipWhile(IQueryable<T> source, Expression<Func<T, bool>> predicate);

		/// <summary>
		/// Performs the Take method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="count">The count.</param>
		/// <returns>An IQueryable that represents the result of the Take method.</returns>
		IQueryable<T> Take(IQueryable<T> source, int count);

		/// <summary>
		/// Performs the TakeWhile method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the TakeWhile method.</returns>
		IQueryable<T> TakeWhile(IQueryable<T> source, Expression<Func<T, bool>> predicate);

		/// <summary>
		/// Performs the TakeWhile method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the TakeWhile method.</returns>
		IQueryable<T> TakeWhile(IQueryable<T> source, Expression<Func<T, int, bool>> predicate);

		/// <summary>
		/// Performs the ThenBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the ThenBy method.</returns>
		IOrderedQueryable ThenBy<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector);

		/// <summary>
		/// Performs the ThenBy method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IComparer{TKey}"/>).</param>
		/// <returns>An IQueryable that represents the result of the ThenBy method.</returns>
		IOrderedQueryable ThenBy<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector, IComparer<TKey> comparer);

		/// <summary>
		/// Performs the ThenByDescending method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the ThenByDescending method.</returns>
		IOrderedQueryable ThenByDescending<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector);

		/// <summary>
		/// Performs the ThenByDescending method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TKey">The key data type.</typeparam>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="keySelector">The keySelector expression(<see cref="Expression{T}"/>).</param>
		/// <param name="comparer">The comparer class(<see cref="IComparer{TKey}"/>).</param>
		/// <returns>An IQueryable that represents the result of the ThenByDescending method.</returns>
		IOrderedQueryable ThenByDescending<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector, IComparer<TKey> comparer);

		/// <summary>
		/// Performs the Union method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <returns>An IQueryable that represents the result of the Union method.</returns>
		IQueryable<T> Union(IQueryable<T> source1, IEnumerable source2);

		/// <summary>
		/// Performs the Union method operation in the IQueryable context.
		/// </summary>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <param name="comparer">The comparer class(<see cref="IEqualityComparer{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Union method.</returns>
		IQueryable<T> Union(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer);

		/// <summary>
		/// Performs the Where method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Where method.</returns>
		IQueryable<T> Where(IQueryable<T> source, Expression<Func<T, int, bool>> predicate);

		/// <summary>
		/// Performs the Where method operation in the IQueryable context.
		/// </summary>
		/// <param name="source">The source IQueryable.</param>
		/// <param name="predicate">The predicate expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Where method.</returns>
		IQueryable<T> Where(IQueryable<T> source, Expression<Func<T, bool>> predicate);

		/// <summary>
		/// Performs the Zip method operation in the IQueryable context.
		/// </summary>
		/// <typeparam name="TFirst">The first source data type.</typeparam>
		/// <typeparam name="TSecond">The second source data type.</typeparam>
		/// <typeparam name="TResult">The result data type.</typeparam>
		/// <param name="source1">The first IQueryable.</param>
		/// <param name="source2">The second IEnumerable.</param>
		/// <param name="resultSelector">The resultSelector expression(<see cref="Expression{T}"/>).</param>
		/// <returns>An IQueryable that represents the result of the Zip method.</returns>
		IQueryable<TResult> Zip<TFirst, TSecond, TResult>(IQueryable<TFirst> source1, IEnumerable<TSecond> source2, Expression<Func<TFirst, TSecond, TResult>> resultSelector);
	}
}
