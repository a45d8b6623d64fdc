/*
 * Builds an NHibernate criteria query for T through chained calls and then runs it. And and Or
 * fold lambdas, ICriterion objects or ExtentedCriteria into one rootCriterion, and CreateAlias
 * changes the criteria taken from the repository. The order methods collect order strings into a
 * default list and a custom list. Each terminal method (PageOf, List, UniqueResult,
 * FirstOrDefault) asks GetCriteria for a fresh copy with the condition added. SetOrder then
 * applies the custom orders if there are any and the default orders otherwise, and the method adds
 * paging before it executes.
 */
using NHibernate.Criterion;
using NHibernate.Impl;
using NHibernate.Util;
using Rhythm.Data.Linq;
using Rhythm.Debugging;
using static Rhythm.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;

namespace Rhythm
{
    public class ExtentedCriteriaQuery<T> where T : class
    {
        /// <summary>
        /// Keeps the row count conversion in PageOf and the ToString text independent of the thread
        /// culture.
        /// </summary>
        private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Stays null until the first non-null condition is added, and while null the query has no
        /// restriction.
        /// </summary>
        private ICriterion rootCriterion;

        private ICriteria rootCriteria;

        /// <summary>
        /// Each entry is a property path, with " DESC" appended for descending order. If
        /// customOrders is non-empty, defaultOrders is ignored completely rather than merged in.
        /// </summary>
        private List<string> defaultOrders;
        private List<string> customOrders;

        public ExtentedCriteriaQuery(NHibernateRepository<T> repository)
        {
            // The criteria comes from the repository once, and every terminal call on this instance
            // works on its own copy of that ICriteria object.
            this.rootCriteria = repository.CreateCriteria();
        }

        public ExtentedCriteriaQuery<T> And(Expression<Func<T, bool>> expression)
        {
            if (expression == null)
            {
                return this;
            }

            // Turns a lambda such as x => x.Age > 18 into an ICriterion, so the lambda must be one
            // that ExpressionProcessor can translate.
            ICriterion q = NHibernate.Impl.ExpressionProcessor.ProcessExpression<T>(expression);

            // Conditions are combined left to right with no grouping: And(a).And(b).Or(c) yields
            // Or(And(a, b), c).
            this.rootCriterion = (rootCriterion != null) ?
                this.rootCriterion = Restrictions.And(rootCriterion, q)
                : rootCriterion = q;

            return this;
        }

        public ExtentedCriteriaQuery<T> And(ICriterion criterion)
        {
            if (criterion == null)
            {
                return this;
            }

            this.rootCriterion = (rootCriterion != null) ?
                this.rootCriterion = Restrictions.And(rootCriterion, criterion)
                : rootCriterion = criterion;

            return this;
        }

        public ExtentedCriteriaQuery<T> And(ExtentedCriteria criterion)
        {
            if (criterion == null)
            {
                return this;
            }

            // The ExtentedCriteria carries names, restrictions and value strings. These are parsed
            // into criteria and joined by its Junctions into one criterion q. If no names are
            // given, or parsing or joining yields nothing, the query is left unchanged.
            if (criterion.PropertyNames != null && criterion.PropertyNames.Length > 0)
            {
                var criteria = RepositoryBase<T>.ParseCriterion(criterion.PropertyNames, criterion.Restrictions, criterion.ValueStrings);

                if (criteria != null && criteria.Length > 0)
                {
                    var q = RepositoryBase<T>.ContactJunctions(criteria, criterion.Junctions);
                    if (q != null)
                    {
                        this.rootCriterion = rootCriterion != null ? Restrictions.And(rootCriterion, q) : q;
                    }
                }
            }

            return this;
        }

        public ExtentedCriteriaQuery<T> Or(Expression<Func<T, bool>> expression)
        {
            if (expression == null)
            {
                return this;
            }

            ICriterion q = NHibernate.Impl.ExpressionProcessor.ProcessExpression<T>(expression);

            // A null rootCriterion makes the first Or act like a plain assignment, so Or(c) on an
            // empty query filters by c alone.
            this.rootCriterion = (rootCriterion != null) ? this.rootCriterion = Restrictions.Or(rootCriterion, q) : rootCriterion = q;

            return this;
        }

        public ExtentedCriteriaQuery<T> Or(ICriterion criterion)
        {
            if (criterion == null)
            {
                return this;
            }

            this.rootCriterion = (rootCriterion != null) ?
                this.rootCriterion = Restrictions.Or(rootCriterion, criterion)
                : rootCriterion = criterion;

            return this;
        }

        public ExtentedCriteriaQuery<T> Or(ExtentedCriteria criterion)
        {
            if (criterion == null)
            {
                return this;
            }

            // Unlike the And overload, PropertyNames goes to ParseCriterion without a length
            // check. Only an empty or null parse result leaves the query unchanged.
            var criteria = RepositoryBase<T>.ParseCriterion(criterion.PropertyNames, criterion.Restrictions, criterion.ValueStrings);

            if (criteria != null && criteria.Length > 0)
            {
                var q = RepositoryBase<T>.ContactJunctions(criteria, criterion.Junctions);

                if (q != null)
                {
                    this.rootCriterion = rootCriterion != null ? Restrictions.Or(rootCriterion, q) : q;
                }
            }

            return this;
        }

        public ExtentedCriteriaQuery<T> CreateAlias(string associationPath, string alias)
        {
            // The alias goes onto the shared criteria itself, so every copy made later by
            // GetCriteria includes it, whatever order the other calls came in.
            rootCriteria.CreateAlias(associationPath, alias);
            return this;
        }

        /// <summary>
        /// Distinct removes only identical strings, so "Name" and "Name DESC" would both be passed
        /// to AddOrder.
        /// </summary>
        private void SetOrder(NHibernate.ICriteria criteria)
        {
            if (customOrders != null && customOrders.Count > 0)
            {
                criteria.AddOrder(customOrders.Distinct().ToArray());
            }
            else if (defaultOrders != null && defaultOrders.Count > 0)
            {
                criteria.AddOrder(defaultOrders.Distinct().ToArray());
            }
        }

        /// <summary>
        /// Set ordering expression, but it still can be overrided by calling order, .OrderBy, .OrderByDesc
        /// </summary>
        public ExtentedCriteriaQuery<T> DefaultOrderBy(Expression<Func<T, object>> expression)
        {
            // Appends to the default list, so several DefaultOrderBy calls add up to a
            // multi-column default order.
            ParseOrder(expression, ref defaultOrders);
            return this;
        }

        /// <summary>
        /// Set ordering expression, but it still can be overrided by calling order, .OrderBy, .OrderByDesc
        /// </summary>
        public ExtentedCriteriaQuery<T> DefaultOrderBy(params Expression<Func<T, object>>[] expressions)
        {
            ParseOrder(expressions, ref defaultOrders);
            return this;
        }

        /// <summary>
        /// Set ordering expression, but it still can be overrided by calling order, .OrderBy, .OrderByDesc
        /// </summary>
        public ExtentedCriteriaQuery<T> DefaultOrderByDesc(Expression<Func<T, object>> expression)
        {
            ParseOrder(expression, ref defaultOrders, true);
            return this;
        }

        /// <summary>
        /// Set ordering expression, but it still can be overrided by calling order, .OrderBy, .OrderByDesc
        /// </summary>
        public ExtentedCriteriaQuery<T> DefaultOrderByDesc(params Expression<Func<T, object>>[] expressions)
        {
            ParseOrder(expressions, ref defaultOrders, true);
            return this;
        }

        public ExtentedCriteriaQuery<T> OrderBy(Expression<Func<T, object>> expression)
        {
            // Any custom order makes SetOrder skip every default order, including those added
            // before or after this call.
            ParseOrder(expression, ref customOrders);
            return this;
        }

        public ExtentedCriteriaQuery<T> OrderBy(params Expression<Func<T, object>>[] expressions)
        {
            ParseOrder(expressions, ref customOrders);
            return this;
        }

        public ExtentedCriteriaQuery<T> OrderByDesc(Expression<Func<T, object>> expression)
        {
            ParseOrder(expression, ref customOrders, true);
            return this;
        }

        public ExtentedCriteriaQuery<T> OrderByDesc(params Expression<Func<T, object>>[] expressions)
        {
            ParseOrder(expressions, ref customOrders, true);
            return this;
        }

        /// <summary>
        /// Set default order by string parameters, but it still can be overrided by calling order, .OrderBy, .OrderByDesc
        /// like, x => x.Property will parsed 'Property' as order by the 'Property' property.
        /// </summary>
        public ExtentedCriteriaQuery<T> DefaultOrderBy(params string[] orders)
        {
            // The strings are stored as given, with no parsing and no check that the property
            // exists.
            if (orders == null || orders.Length == 0) { return this; }

            if (defaultOrders == null)
            {
                defaultOrders = new List<string>(orders);
            }
            else
            {
                defaultOrders.AddRange(orders);
            }

            return this;
        }

        /// <summary>
        /// Adds a order, which by the property expression name in the string 
        /// like, x => x.Property will parsed 'Property' as order by the 'Property' property.
        /// </summary>
        public ExtentedCriteriaQuery<T> OrderBy(string order)
        {
            // A null or empty string is ignored, so it never adds an empty order entry.
            if (order == null || order.Length == 0) { return this; }
            if (customOrders == null) customOrders = new List<string>();
            customOrders.Add(order);
            return this;
        }

        public ExtentedCriteriaQuery<T> OrderBy(params string[] orders)
        {
            if (orders == null || orders.Length == 0) { return this; }
            if (customOrders == null) customOrders = new List<string>(orders);
            else
            {
                customOrders.AddRange(orders);
            }

            return this;
        }

        [Obsolete]
        public ExtentedCriteriaQuery<T> DefaultOrder(params string[] orders)
        {
            // Behaves exactly like DefaultOrderBy(params string[]).
            if (orders == null || orders.Length == 0) { return this; }

            if (defaultOrders == null)
            {
                defaultOrders = new List<string>(orders);
            }
            else
            {
                defaultOrders.AddRange(orders);
            }

            return this;
        }

        [Obsolete]
        public ExtentedCriteriaQuery<T> Order(string order)
        {
            // Behaves exactly like OrderBy(string), and the array overload below matches
            // OrderBy(params string[]).
            if (order == null || order.Length == 0) { return this; }
            if (customOrders == null) customOrders = new List<string>();
            customOrders.Add(order);
            return this;
        }

        [Obsolete]
        public ExtentedCriteriaQuery<T> Order(params string[] orders)
        {
            if (orders == null || orders.Length == 0) { return this; }
            if (customOrders == null) customOrders = new List<string>(orders);
            else
            {
                customOrders.AddRange(orders);
            }

            return this;
        }

        /// <summary>
        /// The list is passed by ref so that a lazily created list is stored back into the field.
        /// For example, x =&gt; x.Name with isDesc adds "Name DESC".
        /// </summary>
        private void ParseOrder(Expression<Func<T, object>> expression, ref List<string> orderContanier, bool isDesc = false)
        {
            if (expression == null) return;
            if (orderContanier == null) orderContanier = new List<string>();

            if (isDesc)
                orderContanier.Add(ExpressionProcessor.FindPropertyExpression(expression.Body) + " DESC");
            else
                orderContanier.Add(ExpressionProcessor.FindPropertyExpression(expression.Body));
        }

        private void ParseOrder(Expression<Func<T, object>>[] expressions, ref List<string> orderContanier, bool isDesc = false)
        {
            if (expressions == null) return;

            // A single expression goes to the one-expression overload. An empty array still
            // creates the list but adds nothing, which SetOrder treats the same as no orders.
            if (expressions.Length == 1)
            {
                ParseOrder(expressions[0], ref orderContanier, isDesc);
                return;
            }

            if (orderContanier == null)
            {
                orderContanier = new List<string>();
            }

            for (int i = 0; i < expressions.Length; i++)
            {
                if (isDesc)
                {
                    orderContanier.Add(ExpressionProcessor.FindPropertyExpression(expressions[i].Body) + " DESC");
                }
                else
                {
                    orderContanier.Add(ExpressionProcessor.FindPropertyExpression(expressions[i].Body));
                }
            }
        }

        public PaginatedResult<T> PageOf(int page, int pageSize)
        {
            // Page numbers below 1 are treated as 1. With page 3 and pageSize 20, skipCount is 40
            // and takeCount is 20.
            page = page < 1 ? 1 : page;
            int skipCount = (page - 1) * pageSize;
            int takeCount = pageSize;

            var q = GetCriteria();
            // The count copy is cloned before order and paging are set, so the row count query has
            // no ORDER BY and no row limit.
            var countCriteria = (NHibernate.ICriteria)q.Clone();
            countCriteria.SetProjection(Projections.RowCount());
            SetOrder(q);
            // The count runs at once. The page itself is only a Future and runs when contents is
            // enumerated.
            int total = System.Convert.ToInt32(countCriteria.UniqueResult(), culture);
            q.SetFirstResult(skipCount).SetMaxResults(takeCount);
            var contents = q.Future<T>();

            // When total is 0, contents is never enumerated, so no page query is sent and Items is
            // null.
            return new PaginatedResult<T>(page, pageSize, total, total > 0 ? contents as IList<T> ?? contents.ToList() : null);
        }

        public IList<T> List(int skipCount, int takeCount)
        {
            // skipCount and takeCount map to the query's first result and maximum results, so
            // List(40, 20) returns rows 41 to 60 in the chosen order.
            var criteria = GetCriteria();
            SetOrder(criteria);
            criteria.SetFirstResult(skipCount).SetMaxResults(takeCount);
            return criteria.List<T>();
        }

        public IList<T> List()
        {
            var criteria = GetCriteria();
            SetOrder(criteria);
            return criteria.List<T>();
        }

        public T UniqueResult()
        {
            var criteria = GetCriteria();
            SetOrder(criteria);
            // NHibernate's UniqueResult gives default(T) when no row matches and throws when more
            // than one row matches, so it suits queries expected to match at most one entity.
            return criteria.UniqueResult<T>();
        }

        public T FirstOrDefault()
        {
            var criteria = GetCriteria();
            // Limiting to one row lets UniqueResult succeed when many rows match. Because the SQL
            // is built when the query runs, the order set afterwards still decides which row comes
            // first.
            criteria.SetFirstResult(0).SetMaxResults(1);
            SetOrder(criteria);
            return criteria.UniqueResult<T>();
        }

        /// <summary>
        /// Each call clones the shared criteria and adds rootCriterion to the copy, so a second
        /// terminal call on one instance does not repeat the condition, orders or paging.
        /// </summary>
        private NHibernate.ICriteria GetCriteria()
        {
            var criteria = (NHibernate.ICriteria)this.rootCriteria.Clone();
            if (rootCriterion != null)
            {
                criteria.Add(rootCriterion);
            }

            return criteria;
        }

        public override string ToString()
        {
            // Reports the same order SetOrder would use: the custom orders if any exist, else the
            // default orders, else null.
            return string.Format(culture, "rootCriterion:{0},order:{1}", rootCriterion,
                customOrders != null && customOrders.Count() > 0 ?
                StringHelper.LinesToString(customOrders.ToArray())
                : (defaultOrders == null || defaultOrders.Count() == 0 ? null : StringHelper.LinesToString(defaultOrders.ToArray())));
        }
    }
}
