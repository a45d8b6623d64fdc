/*
 * Collects the parts of a LINQ query over entity type T (predicates, ordering keys and skip/take
 * counts) as state on one instance, then turns that state into HQL queries run on the repository's
 * session. The recording calls (Where, OrderBy, OrderByDescending, Skip, Take, And, Or,
 * SetPagination) only change fields and return null or this. The execute calls (Any, First,
 * FirstOrDefault, Count, Sum, Average) and enumeration build a QueryInfo through QueryBuilder.
 * They hand it to UT, which makes a data, count, exists, sum or average query. DefaultQuery and
 * DefaultQueryBuilder cache their result on first use and do not rebuild it afterwards, while
 * ToPaginatedList builds a fresh one each time. Most other LINQ operators throw
 * NotImplementedException.
 */
namespace Rhythm.Data.Linq
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using Rhythm.Domains;
    using Rhythm.Extension;
    using Rhythm.Linq;

    /// <summary>
    /// The order lists and the where collection are only appended to and never cleared, so the
    /// state of one instance accumulates over every call made on it.
    /// </summary>
    [DebuggerDisplay("WhereCollection = {wc}")]
    public class HqlQueryableImplementor<T> : IQueryableCreateQueryImplementor<T>,
        IQueryableExecuteImplementor<T>, IEnumerable<T>, IEnumerable where T : class
    {
        /// <summary>
        /// Resolved once per closed generic type; given to each QueryBuilder and used to resolve
        /// ordering keys against the model.
        /// </summary>
        private static readonly Type modelType = TypeTable<T>.Type;
        /// <summary>
        /// Supplies the Session on which every query created through UT is run.
        /// </summary>
        private INHibernateRepository<T> queryProvider;
        /// <summary>
        /// Null means no Skip, Take or SetPagination has set it; GetPagination reads a single null
        /// as 0, and returns no pagination at all when both are null.
        /// </summary>
        private int? skipCount;
        private int? takeCount;
        /// <summary>
        /// Orderings from DefaultOrderBy and DefaultOrderByDescending, kept apart from orderBys and
        /// passed to QueryBuilder as DefaultOrderBys.
        /// </summary>
        private List<OrderByDef> defaultOrderBys = new List<OrderByDef>();
        /// <summary>
        /// Orderings from OrderBy, OrderByDescending and OrderBy(string), in call order.
        /// </summary>
        private List<OrderByDef> orderBys = new List<OrderByDef>();
        /// <summary>
        /// QueryInfo built from defaultWc by DefaultQuery; once set it is returned as it is.
        /// </summary>
        private QueryInfo builded;
        /// <summary>
        /// QueryBuilder for defaultWc; CreateQuery clones it before adding a predicate, so this one
        /// keeps only the default conditions.
        /// </summary>
        private QueryBuilder defaultQuery;
        /// <summary>
        /// Where conditions in HQL form, combined by And and Or in call order.
        /// </summary>
        internal HqlWhereCollection defaultWc = new HqlWhereCollection();

        /// <summary>
        /// Only keeps the repository; nothing is queried until an execute method or enumeration
        /// runs.
        /// </summary>
        public HqlQueryableImplementor(INHibernateRepository<T> repository)
        {
            this.queryProvider = repository;
        }


        #region //=========== Methods of the IQueryable<T> interface. Mostly not supported, but needed for Compilation.

        /// <summary>
        /// In this group only OrderBy, OrderByDescending, Skip, Take and Where with a plain
        /// predicate record anything; every other operator throws NotImplementedException.
        /// </summary>
        public IQueryable AsQueryable(IEnumerable source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TElement> AsQueryable<TElement>(IEnumerable<TElement> source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Cast<TResult>(IQueryable source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Concat(IQueryable<T> source1, IEnumerable source2)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> DefaultIfEmpty(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> DefaultIfEmpty(IQueryable<T> source, T defaultValue)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Distinct(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Distinct(IQueryable<T> source, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Except(IQueryable<T> source1, IEnumerable source2)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Except(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<IGrouping<TKey, T>> GroupBy<TKey>(IQueryable<T> source,
            Expression<Func<T, TKey>> keySelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<IGrouping<TKey, T>> GroupBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector,
            IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupBy<TKey, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector,
            Expression<Func<TKey, IEnumerable, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<IGrouping<TKey, TElement>> GroupBy<TKey, TElement>(IQueryable<T> source,
            Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupBy<TKey, TResult>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector,
            Expression<Func<TKey, IEnumerable, TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<IGrouping<TKey, TElement>> GroupBy<TKey, TElement>(IQueryable<T> source,
            Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector,
            IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupBy<TKey, TElement, TResult>(IQueryable<T> source,
            Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector,
            Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupBy<TKey, TElement, TResult>(IQueryable<T> source,
            Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector,
            Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer,
            IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer,
            IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Intersect(IQueryable<T> source1, IEnumerable source2)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Intersect(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Join<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer,
            IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Join<TOuter, TInner, TKey, TResult>(IQueryable<TOuter> outer,
            IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, TInner, TResult>> resultSelector, IEqualityComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> OfType<TResult>(IQueryable source)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds an ascending key to orderBys and returns null, so the order exists only in this
        /// instance's state. Repeated calls append: OrderBy(a) followed by OrderBy(b) leaves keys a
        /// then b in the list.
        /// </summary>
        public IOrderedQueryable OrderBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector)
        {
            AddOrderBy(keySelector.Body, OrderDirection.Asc, orderBys);
            return null;
        }

        /// <summary>
        /// The comparer is not used; the key goes into orderBys exactly as in the overload above.
        /// </summary>
        public IOrderedQueryable OrderBy<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector,
            IComparer<TKey> comparer)
        {
            AddOrderBy(keySelector.Body, OrderDirection.Asc, orderBys);
            return null;
        }

        /// <summary>
        /// Same as OrderBy but records a descending key.
        /// </summary>
        public IOrderedQueryable OrderByDescending<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector)
        {
            AddOrderBy(keySelector.Body, OrderDirection.Desc, orderBys);
            return null;
        }

        public IOrderedQueryable OrderByDescending<TKey>(IQueryable<T> source, Expression<Func<T, TKey>> keySelector,
            IComparer<TKey> comparer)
        {
            AddOrderBy(keySelector.Body, OrderDirection.Desc, orderBys);
            return null;
        }

        public IQueryable<T> Reverse(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Select<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Select<TResult>(IQueryable<T> source,
            Expression<Func<T, int, TResult>> selector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> SelectMany<TResult>(IQueryable<T> source,
            Expression<Func<T, IEnumerable<TResult>>> selector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> SelectMany<TResult>(IQueryable<T> source,
            Expression<Func<T, int, IEnumerable<TResult>>> selector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> SelectMany<TCollection, TResult>(IQueryable<T> source,
            Expression<Func<T, IEnumerable<TCollection>>> collectionSelector,
            Expression<Func<T, TCollection, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> SelectMany<TCollection, TResult>(IQueryable<T> source,
            Expression<Func<T, int, IEnumerable<TCollection>>> collectionSelector,
            Expression<Func<T, TCollection, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only the last value counts, since a second Skip overwrites skipCount; GetPagination
        /// reads it when a query builder is created.
        /// </summary>
        public IQueryable<T> Skip(IQueryable<T> source, int count)
        {
            skipCount = count;
            return null;
        }

        public IQueryable<T> SkipWhile(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> SkipWhile(IQueryable<T> source, Expression<Func<T, int, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overwrites takeCount like Skip does; Take alone still yields a skip of 0 in
        /// GetPagination.
        /// </summary>
        public IQueryable<T> Take(IQueryable<T> source, int count)
        {
            takeCount = count;
            return null;
        }

        public IQueryable<T> TakeWhile(IQueryable<T> source, Expression<Func<T, int, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> TakeWhile(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ThenBy throws; a secondary key can be recorded by calling OrderBy again, which appends
        /// to orderBys.
        /// </summary>
        public IOrderedQueryable ThenBy<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector)
        {
            throw new NotImplementedException();
        }

        public IOrderedQueryable ThenBy<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector,
            IComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IOrderedQueryable ThenByDescending<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector)
        {
            throw new NotImplementedException();
        }

        public IOrderedQueryable ThenByDescending<TKey>(IOrderedQueryable source, Expression<Func<T, TKey>> keySelector,
            IComparer<TKey> comparer)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Union(IQueryable<T> source1, IEnumerable source2)
        {
            throw new NotImplementedException();
        }

        public IQueryable<T> Union(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Translates the predicate to HQL and ANDs it into defaultWc, so successive Where calls
        /// all apply together. Returns null like the other recording operators.
        /// </summary>
        public IQueryable<T> Where(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            And(defaultWc, predicate);
            return null;
        }

        public IQueryable<T> Where(IQueryable<T> source, Expression<Func<T, int, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public IQueryable<TResult> Zip<TFirst, TSecond, TResult>(IQueryable<TFirst> source1,
            IEnumerable<TSecond> source2, Expression<Func<TFirst, TSecond, TResult>> resultSelector)
        {
            throw new NotImplementedException();
        }

        #endregion



        #region //=========== Specialized orderBy methods

        /// <summary>
        /// Default orderings go to their own list and reach QueryBuilder apart from the explicit
        /// ones.
        /// </summary>
        public void DefaultOrderBy<TKey>(Expression<Func<T, TKey>> expression)
        {
            AddOrderBy(expression.Body, OrderDirection.Asc, defaultOrderBys);
        }

        public void DefaultOrderByDescending<TKey>(Expression<Func<T, TKey>> expression)
        {
            AddOrderBy(expression.Body, OrderDirection.Desc, defaultOrderBys);
        }

        /// <summary>
        /// Turns the lambda body, such as the body of x =&gt; x.Name, into a property key string
        /// resolved against modelType, and appends it with its direction. The list parameter
        /// shadows the orderBys field, so the caller chooses which list receives the entry.
        /// </summary>
        private void AddOrderBy(Expression expr, OrderDirection dir, List<OrderByDef> orderBys)
        {
            orderBys.Add(new OrderByDef
            {
                Key = expr.ContactModelPropertyVistHierarchyExpression(HqlQueryableImplementor<T>.modelType),
                Direction = dir
            });
        }


        #endregion

        /// <summary>
        /// Takes the key string as given, with no translation, and always ascending.
        /// </summary>
        public void OrderBy(string order)
        {
            orderBys.Add(new OrderByDef { Key = order, Direction = OrderDirection.Asc });
        }

        /// <summary>
        /// Copies both counts from pagination, overwriting any earlier Skip or Take, and returns
        /// this for chaining. A null argument throws before any field changes.
        /// </summary>
        public HqlQueryableImplementor<T> SetPagination(IPagination pagination)
        {
            if (pagination == null)
            {
                throw new ArgumentNullException("pagination");
            }
            this.skipCount = pagination.SkipCount;
            this.takeCount = pagination.TakeCount;

            return this;
        }

        #region //=========== Unused methods of the IQueryable<T> interface. Not Supported, but needed for Compilation.

        /// <summary>
        /// Element-position, Last, LongCount, SequenceEqual and Single operators all throw
        /// NotImplementedException.
        /// </summary>
        public T ElementAt(IQueryable<T> source, int index)
        {
            throw new NotImplementedException();
        }

        public T ElementAtOrDefault(IQueryable<T> source, int index)
        {
            throw new NotImplementedException();
        }

        public T Last(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public T Last(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public T LastOrDefault(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public T LastOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public long LongCount(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public long LongCount(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public bool SequenceEqual(IQueryable<T> source1, IEnumerable source2)
        {
            throw new NotImplementedException();
        }

        public bool SequenceEqual(IQueryable<T> source1, IEnumerable source2, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        public T Single(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public T Single(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public T SingleOrDefault(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public T SingleOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IQueryableExecuteImplementor<T> Members

        #region //=========== Aggregate methods of the IQueryableExecuteImplementor<T> interface. Only selector-based Sum and Average are supported.

        /// <summary>
        /// Among the aggregates, only Sum and Average with a selector over T run a query;
        /// Aggregate, All, Max, Min and the selector-less Sum and Average throw.
        /// </summary>
        public T Aggregate(IQueryable<T> source, Expression<Func<T, T, T>> func)
        {
            throw new NotImplementedException();
        }

        public TAccumulate Aggregate<TAccumulate>(IQueryable<T> source,
            TAccumulate seed, Expression<Func<TAccumulate, T, TAccumulate>> func)
        {
            throw new NotImplementedException();
        }

        public TResult Aggregate<TAccumulate, TResult>(IQueryable<T> source,
            TAccumulate seed, Expression<Func<TAccumulate, T, TAccumulate>> func,
            Expression<Func<TAccumulate, TResult>> selector)
        {
            throw new NotImplementedException();
        }

        public bool All(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            throw new NotImplementedException();
        }

        public double Average(IQueryable<int> source)
        {
            throw new NotImplementedException();
        }

        public double? Average(IQueryable<long?> source)
        {
            throw new NotImplementedException();
        }

        public double Average(IQueryable<double> source)
        {
            throw new NotImplementedException();
        }

        public float Average(IQueryable<float> source)
        {
            throw new NotImplementedException();
        }

        public double Average(IQueryable<long> source)
        {
            throw new NotImplementedException();
        }

        public double? Average(IQueryable<int?> source)
        {
            throw new NotImplementedException();
        }

        public decimal Average(IQueryable<decimal> source)
        {
            throw new NotImplementedException();
        }

        public decimal? Average(IQueryable<decimal?> source)
        {
            throw new NotImplementedException();
        }

        public double? Average(IQueryable<double?> source)
        {
            throw new NotImplementedException();
        }

        public float? Average(IQueryable<float?> source)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Non-nullable Average overloads call Value on the converted result, so a null average
        /// from the query throws InvalidOperationException instead of returning a number.
        /// </summary>
        public float Average(IQueryable<T> source, Expression<Func<T, float>> selector)
        {
            return ToResult<float>(Average(selector)).Value;
        }

        /// <summary>
        /// Nullable Average overloads pass a null average through unchanged.
        /// </summary>
        public float? Average(IQueryable<T> source, Expression<Func<T, float?>> selector)
        {
            return ToResult<float>(Average(selector));
        }

        public double? Average(IQueryable<T> source, Expression<Func<T, double?>> selector)
        {
            return ToResult<double>(Average(selector));
        }

        public decimal? Average(IQueryable<T> source, Expression<Func<T, decimal?>> selector)
        {
            return ToResult<decimal>(Average(selector));
        }

        /// <summary>
        /// Int and long selectors average to double; a boxed 2.5 from the query converts to 2.5
        /// through ToResult&lt;double&gt;.
        /// </summary>
        public double? Average(IQueryable<T> source, Expression<Func<T, int?>> selector)
        {
            return ToResult<double>(Average(selector));
        }

        public decimal Average(IQueryable<T> source, Expression<Func<T, decimal>> selector)
        {
            return ToResult<decimal>(Average(selector)).Value;
        }

        public double Average(IQueryable<T> source, Expression<Func<T, double>> selector)
        {
            return ToResult<double>(Average(selector)).Value;
        }

        public double? Average(IQueryable<T> source, Expression<Func<T, long?>> selector)
        {
            return ToResult<double>(Average(selector));
        }

        public double Average(IQueryable<T> source, Expression<Func<T, long>> selector)
        {
            return ToResult<double>(Average(selector)).Value;
        }

        public double Average(IQueryable<T> source, Expression<Func<T, int>> selector)
        {
            return ToResult<double>(Average(selector)).Value;
        }

        /// <summary>
        /// Reduces the selector body to a property path string, resolved here with a null model
        /// type unlike AddOrderBy. It then averages that path over the default query, so the where
        /// conditions of this instance apply.
        /// </summary>
        private object Average(LambdaExpression selector)
        {
            var property = selector.Body.ContactModelPropertyVistHierarchyExpression(null);
            return Average(DefaultQuery(), property);
        }

        /// <summary>
        /// UT wraps the QueryInfo in an average query on the session; UniqueResult yields the
        /// single scalar boxed, or null.
        /// </summary>
        private object Average(QueryInfo queryInfo, string expr)
        {
            return UT.CreateAverageQuery(queryInfo, queryProvider.Session, expr)
                    .UniqueResult<object>();
        }

        /// <summary>
        /// Convert.ChangeType bridges a database type that differs from the requested one. A boxed
        /// Int64 of 7 asked as long gives 7L, and a boxed double 2.5 asked as float gives 2.5f. A
        /// null value yields a null TValue? with no conversion attempted.
        /// </summary>
        private static TValue? ToResult<TValue>(object value) where TValue : struct
        {
            return value == null ? (TValue?)null : (TValue)Convert.ChangeType(value, typeof(TValue));
        }

        /// <summary>
        /// The selector-less Sum overloads throw.
        /// </summary>
        public long Sum(IQueryable<long> source)
        {
            throw new NotImplementedException();
        }

        public long? Sum(IQueryable<long?> source)
        {
            throw new NotImplementedException();
        }

        public float Sum(IQueryable<float> source)
        {
            throw new NotImplementedException();
        }

        public float? Sum(IQueryable<float?> source)
        {
            throw new NotImplementedException();
        }

        public double Sum(IQueryable<double> source)
        {
            throw new NotImplementedException();
        }

        public decimal Sum(IQueryable<decimal> source)
        {
            throw new NotImplementedException();
        }

        public decimal? Sum(IQueryable<decimal?> source)
        {
            throw new NotImplementedException();
        }

        public double? Sum(IQueryable<double?> source)
        {
            throw new NotImplementedException();
        }

        public int? Sum(IQueryable<int?> source)
        {
            throw new NotImplementedException();
        }

        public int Sum(IQueryable<int> source)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every Sum overload with a selector maps a null sum to zero through GetValueOrDefault, so
        /// a query with nothing to sum returns 0, even for the nullable return types.
        /// </summary>
        public long? Sum(IQueryable<T> source, Expression<Func<T, long?>> selector)
        {
            return ToResult<long>(Sum(selector)).GetValueOrDefault();
        }

        public float Sum(IQueryable<T> source, Expression<Func<T, float>> selector)
        {
            return ToResult<float>(Sum(selector)).GetValueOrDefault();
        }

        public float? Sum(IQueryable<T> source, Expression<Func<T, float?>> selector)
        {
            return ToResult<float>(Sum(selector)).GetValueOrDefault();
        }

        public decimal? Sum(IQueryable<T> source, Expression<Func<T, decimal?>> selector)
        {
            return ToResult<decimal>(Sum(selector)).GetValueOrDefault();
        }

        public decimal Sum(IQueryable<T> source, Expression<Func<T, decimal>> selector)
        {
            return ToResult<decimal>(Sum(selector)).GetValueOrDefault();
        }

        public double? Sum(IQueryable<T> source, Expression<Func<T, double?>> selector)
        {
            return ToResult<double>(Sum(selector)).GetValueOrDefault();
        }

        /// <summary>
        /// Int sums are read as long and then cast to int: a total of 5 arrives as 5L and is
        /// returned as 5.
        /// </summary>
        public int Sum(IQueryable<T> source, Expression<Func<T, int>> selector)
        {
            return (int)ToResult<long>(Sum(selector)).GetValueOrDefault();
        }

        public double Sum(IQueryable<T> source, Expression<Func<T, double>> selector)
        {
            return ToResult<double>(Sum(selector)).GetValueOrDefault();
        }

        public long Sum(IQueryable<T> source, Expression<Func<T, long>> selector)
        {
            return ToResult<long>(Sum(selector)).GetValueOrDefault();
        }

        public int? Sum(IQueryable<T> source, Expression<Func<T, int?>> selector)
        {
            return (int)ToResult<long>(Sum(selector)).GetValueOrDefault();
        }

        /// <summary>
        /// Same path as Average: a property path from the selector, then a sum query over the
        /// default query.
        /// </summary>
        private object Sum(LambdaExpression selector)
        {
            var property = selector.Body.ContactModelPropertyVistHierarchyExpression(null);
            return Sum(DefaultQuery(), property);
        }

        /// <summary>
        /// UniqueResult returns the boxed sum, or null, for ToResult to convert.
        /// </summary>
        private object Sum(QueryInfo queryInfo, string expr)
        {
            return UT.CreateSumQuery(queryInfo, queryProvider.Session, expr)
                                        .UniqueResult<object>();
        }

        public T Max(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public TResult Max<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector)
        {
            throw new NotImplementedException();
        }

        public T Min(IQueryable<T> source)
        {
            throw new NotImplementedException();
        }

        public TResult Min<TResult>(IQueryable<T> source, Expression<Func<T, TResult>> selector)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region //=========== Supported methods of the IQueryableExecuteImplementor<T> interface.

        /// <summary>
        /// Runs an exists query over the default conditions.
        /// </summary>
        public bool Any(IQueryable<T> source)
        {
            return Exists(DefaultQuery());
        }

        /// <summary>
        /// The predicate joins the default conditions only in a cloned builder, so it affects this
        /// call alone.
        /// </summary>
        public bool Any(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            return Exists(CreateQuery(predicate));
        }

        public bool Contains(IQueryable<T> source, T item)
        {
            throw new NotImplementedException();
        }

        public bool Contains(IQueryable<T> source, T item, IEqualityComparer<T> comparer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get returns null when no row matches, and First turns that into an exception; because T
        /// is a class, null is the only no-row signal here.
        /// </summary>
        public T First(IQueryable<T> source)
        {
            T item = Get(DefaultQuery());
            if (item == null)
            {
                throw NoElementsEx();
            }
            return item;
        }


        /// <summary>
        /// Returns rather than throws the exception, so each caller writes throw NoElementsEx() and
        /// the throw site stays in First.
        /// </summary>
        private static InvalidOperationException NoElementsEx()
        {
            return new InvalidOperationException("No elements for this query result");
        }

        public T First(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            T item = Get(CreateQuery(predicate));
            if (item == null)
            {
                throw NoElementsEx();
            }
            return item;
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        public T FirstOrDefault(IQueryable<T> source)
        {
            return Get(DefaultQuery());
        }

        public T FirstOrDefault(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            return Get(CreateQuery(predicate));
        }
        #endregion

        /// <summary>
        /// Counts over the cached default query.
        /// </summary>
        public int Count(IQueryable<T> source)
        {
            return Count(DefaultQuery());
        }

        /// <summary>
        /// The predicate is added to a cloned builder and applies to this count only.
        /// </summary>
        public int Count(IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            return Count(CreateQuery(predicate));
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// Both enumerators delegate to the private GetEnumerator, so a foreach over this instance
        /// runs the default data query.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Sets skip and take from pagination on the instance, then builds a fresh QueryInfo from
        /// defaultWc so the new paging is in it. The count query runs first; when it finds 0 rows,
        /// the data query is skipped and the result carries a null list. Otherwise the total and
        /// the fetched rows go into the result together.
        /// </summary>
        public PaginatedResult<T> ToPaginatedList(IPagination pagination)
        {
            if (pagination == null)
            {
                throw new ArgumentNullException("pagination");
            }
            this.SetPagination(pagination);

            	// Built directly rather than through DefaultQuery, so builded is left unchanged.
            	var query = this.BuildQuery(defaultWc);
                var totalRows = this.Count(query);
                if (totalRows == 0L)
                    return new PaginatedResult<T>(pagination, 0, null);

                var availableRecords = UT.CreateDataQuery(query, queryProvider.Session).List<T>();

                return new PaginatedResult<T>(pagination, totalRows, availableRecords);
        }

        /// <summary>
        /// Adds an already-built HQL condition to the where collection with AND, without
        /// translation.
        /// </summary>
        public void And(HqlWhere item)
        {
            defaultWc.And(item);
        }

        public void Or(HqlWhere item)
        {
            defaultWc.Or(item);
        }

        /// <summary>
        /// Lambda form: the expression is translated to HQL before being combined.
        /// </summary>
        public void And(LambdaExpression expression)
        {
            And(defaultWc, expression);
        }
        public void Or(LambdaExpression expression)
        {
            Or(defaultWc, expression);
        }

        /// <summary>
        /// UT.Translate turns the predicate into an HQL condition with the entity aliased as _this,
        /// which is then ANDed into the given collection.
        /// </summary>
        private static void And(HqlWhereCollection wc, LambdaExpression predicate)
        {
            ExpressionToHqlTranslator translator = new ExpressionToHqlTranslator(null);
            wc.And(UT.Translate(predicate, "_this"));
        }

        /// <summary>
        /// Same as And, but the translated condition is combined with Or on the collection.
        /// </summary>
        private static void Or(HqlWhereCollection wc, LambdaExpression predicate)
        {
            ExpressionToHqlTranslator translator = new ExpressionToHqlTranslator(null);
            translator.Translate(predicate);
            wc.Or(UT.Translate(predicate, "_this"));
        }

        /// <summary>
        /// Future&lt;T&gt; defers execution: NHibernate runs the data query when the enumerator is
        /// first advanced, not when it is returned.
        /// </summary>
        private IEnumerator<T> GetEnumerator()
        {
            return UT.CreateDataQuery(this.DefaultQuery(), this.queryProvider.Session).Future<T>().GetEnumerator();
        }

        /// <summary>
        /// Clones the cached builder before adding the predicate; without the clone the predicate
        /// would stay in defaultQuery and filter every later CreateQuery call. Only the clone is
        /// built, so builded is not touched.
        /// </summary>
        private QueryInfo CreateQuery(Expression<Func<T, bool>> predicate)
        {
            QueryBuilder builder = this.DefaultQueryBuilder().Clone();
            builder.And(predicate);
            return builder.Build();
        }

        /// <summary>
        /// Builds once and caches. Later calls return the same QueryInfo without calling BuildQuery
        /// again, even if Where, OrderBy, Skip or Take were called since.
        /// </summary>
        private QueryInfo DefaultQuery()
        {
            if (this.builded != null)
            {
                return this.builded;
            }
            return this.builded = BuildQuery(this.defaultWc);
        }

        private QueryInfo BuildQuery(HqlWhereCollection wc)
        {
            return CreateQueryBuilder(wc).Build();
        }

        /// <summary>
        /// DefaultQuery and DefaultQueryBuilder cache separately, each built from defaultWc at its
        /// own first use.
        /// </summary>
        private QueryBuilder DefaultQueryBuilder()
        {
            if (this.defaultQuery != null)
            {
                return this.defaultQuery;
            }
            return this.defaultQuery = CreateQueryBuilder(this.defaultWc);
        }

        /// <summary>
        /// Reads pagination at this moment, so skip and take values set later reach only builders
        /// created afterwards.
        /// </summary>
        private QueryBuilder CreateQueryBuilder(HqlWhereCollection wc)
        {
            Pagination pagination = this.GetPagination();
            return new QueryBuilder(HqlQueryableImplementor<T>.modelType, wc)
            {
                Pagination = pagination,
                OrderBys = orderBys,
                DefaultOrderBys = defaultOrderBys
            };
        }


        /// <summary>
        /// SetFirstResult(0) and SetMaxResults(1) limit the fetch to one row, so UniqueResult sees
        /// at most one row and returns null when there is none.
        /// </summary>
        private T Get(QueryInfo queryInfo)
        {
            return UT.CreateDataQuery(queryInfo, queryProvider.Session)
                .SetFirstResult(0)
                .SetMaxResults(1)
                .UniqueResult<T>();
        }

        /// <summary>
        /// The exists query is read as an int, and only a value of exactly 1 counts as true.
        /// </summary>
        private bool Exists(QueryInfo queryInfo)
        {
            return UT.CreateExistsQuery(queryInfo, queryProvider.Session).UniqueResult<int>() == 1;
        }

        /// <summary>
        /// FutureValue&lt;long&gt;().Value makes NHibernate run the count query at this point; the
        /// long is cast to int.
        /// </summary>
        private int Count(QueryInfo queryInfo)
        {
            return (int)UT.CreateCountQuery(queryInfo, queryProvider.Session)
                         .FutureValue<long>().Value;
        }

        private int Count(HqlWhereCollection cwc)
        {
            var query = BuildQuery(cwc);
            return Count(query);
        }

        /// <summary>
        /// Returns null when neither count is set, so an unpaged query gets no Pagination. If only
        /// Take(10) was called, the result is skip 0, take 10. MaxTakeCount is always set to
        /// pagingLimit.
        /// </summary>
        private Pagination GetPagination()
        {
            if (!this.skipCount.HasValue && !this.takeCount.HasValue)
            {
                return null;
            }
            const int pagingLimit = 1000;
            // Set through the properties: the constructor refuses the take of 0 that Skip alone gives.
            return new Pagination { SkipCount = !this.skipCount.HasValue ? 0 : this.skipCount.Value, TakeCount = !this.takeCount.HasValue ? 0 : this.takeCount.Value, MaxTakeCount = pagingLimit };
        }
    }
}
