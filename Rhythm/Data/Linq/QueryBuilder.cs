using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Builds an HQL query over one model type from a where collection, HQL filters, parsed
    /// criteria and expression filters. Each of these sources becomes one group and the groups
    /// are joined with "and", so an Or inside one source never loosens another (a filter stays
    /// in force whatever criteria a request sends). Values stay '?' parameters.
    /// </summary>
    public class QueryBuilder
    {
        /// <summary>
        /// The alias of the root entity; HqlQueryableImplementor translates its predicates with
        /// the same alias.
        /// </summary>
        private const string Alias = "_this";

        /// <summary>
        /// An order key is a property path such as "Parent.Name"; anything else would be
        /// written into the query text as it is.
        /// </summary>
        private static readonly Regex orderKeyRegex = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*$", RegexOptions.Compiled);

        private readonly Type modelType;
        private readonly HqlWhereCollection wc;

        public QueryBuilder(Type modelType)
            : this(modelType, null)
        {
        }

        public QueryBuilder(Type modelType, HqlWhereCollection wc)
        {
            if (modelType == null)
            {
                throw new ArgumentNullException(nameof(modelType));
            }
            this.modelType = modelType;
            this.wc = wc;
        }

        public IList<ParsedCriterion> Criterions { get; set; }

        public IPagination Pagination { get; set; }

        /// <summary>
        /// When there is any, DefaultOrderBys is not used.
        /// </summary>
        public IList<OrderByDef> OrderBys { get; set; }

        public IList<OrderByDef> DefaultOrderBys { get; set; }

        public List<LambdaExpression> ExpressionFilters { get; set; }

        public HqlWhereCollection HqlFilters { get; set; }

        /// <summary>
        /// Adds a predicate on the model to the expression filters.
        /// </summary>
        public QueryBuilder And(LambdaExpression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            if (ExpressionFilters == null)
            {
                ExpressionFilters = new List<LambdaExpression>();
            }
            ExpressionFilters.Add(expression);
            return this;
        }

        /// <summary>
        /// A copy whose conditions and orders can change without touching this builder.
        /// </summary>
        public QueryBuilder Clone()
        {
            return new QueryBuilder(modelType, wc == null ? null : wc.Clone())
            {
                Criterions = Criterions == null ? null : new List<ParsedCriterion>(Criterions),
                Pagination = Pagination,
                OrderBys = OrderBys == null ? null : new List<OrderByDef>(OrderBys),
                DefaultOrderBys = DefaultOrderBys == null ? null : new List<OrderByDef>(DefaultOrderBys),
                ExpressionFilters = ExpressionFilters == null ? null : new List<LambdaExpression>(ExpressionFilters),
                HqlFilters = HqlFilters == null ? null : HqlFilters.Clone()
            };
        }

        /// <summary>
        /// Leaves the builder unchanged, so it can be built again.
        /// </summary>
        public QueryInfo Build()
        {
            var groups = new List<string>();
            var parameters = new List<object>();

            AddGroup(groups, parameters, wc);
            AddGroup(groups, parameters, HqlFilters);
            if (Criterions != null && Criterions.Count > 0)
            {
                var criteria = new HqlWhereCollection();
                UT.AddCriterions(criteria, Criterions);
                AddGroup(groups, parameters, criteria);
            }
            if (ExpressionFilters != null)
            {
                for (var i = 0; i < ExpressionFilters.Count; i++)
                {
                    var filter = UT.Translate(ExpressionFilters[i], Alias);
                    AddGroup(groups, parameters, filter.WhereClause, filter.Parameters);
                }
            }

            var whereClause = groups.Count == 1 ? groups[0] : "(" + string.Join(") and (", groups) + ")";
            var where = new HqlWhereCollection();
            if (groups.Count > 0)
            {
                where.And(new HqlWhere(whereClause, parameters));
            }

            var orders = OrderBys != null && OrderBys.Count > 0 ? OrderBys : DefaultOrderBys;
            if (orders != null)
            {
                for (var i = 0; i < orders.Count; i++)
                {
                    if (orders[i].Key == null || !orderKeyRegex.IsMatch(orders[i].Key))
                    {
                        throw new ArgumentException(string.Format("Order key '{0}' is not a property path", orders[i].Key), string.Format("OrderBys[{0}].Key", i));
                    }
                }
            }
            var orderBy = UT.OrderToString(UT.ConvertOrderBy(orders));

            return new QueryInfo()
            {
                QueryString = new HqlQueryString()
                {
                    From = "from " + modelType.FullName + " " + Alias,
                    Where = groups.Count == 0 ? string.Empty : " where " + whereClause,
                    OrderBy = orderBy == null ? string.Empty : "order by " + orderBy
                },
                Wc = where,
                Pagination = Limit(Pagination),
                Parameters = where.Parameters
            };
        }

        /// <summary>
        /// Applies the pagination's MaxTakeCount: a larger take, or none (0), becomes the maximum,
        /// e.g. take 5000 with a maximum of 1000 reads 1000 rows.
        /// </summary>
        private static IPagination Limit(IPagination pagination)
        {
            if (pagination == null || pagination.MaxTakeCount <= 0
                || (pagination.TakeCount > 0 && pagination.TakeCount <= pagination.MaxTakeCount))
            {
                return pagination;
            }
            return new Pagination { SkipCount = pagination.SkipCount, TakeCount = pagination.MaxTakeCount, MaxTakeCount = pagination.MaxTakeCount };
        }

        private static void AddGroup(List<string> groups, List<object> parameters, HqlWhereCollection collection)
        {
            if (collection != null)
            {
                AddGroup(groups, parameters, collection.WhereClause, collection.Parameters);
            }
        }

        private static void AddGroup(List<string> groups, List<object> parameters, string whereClause, List<object> whereParameters)
        {
            if (string.IsNullOrWhiteSpace(whereClause))
            {
                return;
            }
            groups.Add(whereClause.Trim());
            if (whereParameters != null)
            {
                parameters.AddRange(whereParameters);
            }
        }
    }
}
