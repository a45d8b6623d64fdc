using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Where a data table reads its rows: the query provider, the order used when the request
    /// gives none, and filters that every query of the table gets.
    /// </summary>
    public class DataSourceOptions<TModel> where TModel : class
    {
        /// <summary>
        /// Must be an NHibernateRepository&lt;TModel&gt; for DynamicQueryUtility.Query2.
        /// </summary>
        public IXQueryProvider<TModel> QueryProvider { get; set; }

        public IList<OrderByExpression> DefaultOrderBys { get; set; }

        public IList<Expression<Func<TModel, bool>>> ExpressionFilters { get; set; }

        public HqlWhereCollection HqlFilters { get; set; }

        public DataSourceOptions<TModel> Build()
        {
            return this;
        }
    }
}
