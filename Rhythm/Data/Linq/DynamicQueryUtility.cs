/*
 * Runs a paged NHibernate query for a model type, using data-source options and parsed criteria. A
 * QueryBuilder receives the criteria's filters, pagination and orderings, plus the data source's
 * default orderings, expression filters and HQL filters. The built result drives a count query and
 * then a data query on the repository's session. Both results are packaged into a PaginatedResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate.Linq;
using System.Data;
using NHibernate.Criterion;

namespace Rhythm.Data.Linq
{
    public class DynamicQueryUtility
    {
        public static PaginatedResult<TModel> Query2<TModel>(DataSourceOptions<TModel> ds, ParsedCriteria criteria)
            where TModel : class
        {
            var model = TypeTable<TModel>.Type;
            // The cast requires ds.QueryProvider to be an NHibernateRepository<TModel>; any other
            // provider throws InvalidCastException.
            var repository = (NHibernateRepository<TModel>)ds.QueryProvider;
            QueryBuilder builder = new QueryBuilder(model)
            {
                Criterions = criteria.Criterions,
                Pagination = criteria.Pagination,
                OrderBys = criteria.OrderBys,
                DefaultOrderBys = ds.DefaultOrderBys == null ? null : UT.ConvertOrderBy(ds.DefaultOrderBys, model),
                ExpressionFilters = ds.ExpressionFilters == null ? null : ds.ExpressionFilters.Select(x => (LambdaExpression)x).ToList(),
                HqlFilters = ds.HqlFilters
            };
            var info = builder.Build();
            CachebleQuery wc = info.Wc;
            IPagination pagination = info.Pagination;

            var count = UT.CreateCountQuery(info, repository.Session).FutureValue<long>().Value;
            // A zero count skips the data query entirely and returns the page with a null item
            // list.
            if (count == 0)
            {
                return new PaginatedResult<TModel>(pagination, 0, null);
            }
            var list = UT.CreateDataQuery(info, repository.Session).Future<TModel>();
            if (list == null)
            {
                return new PaginatedResult<TModel>(pagination, (int)count, null);
            }

            // Reuses the result when it is already an IList<TModel>; otherwise it is materialized
            // once.
            var enumerable = list as IList<TModel> ?? list.ToList();
            return new PaginatedResult<TModel>(pagination, (int)count, enumerable);
        }

    }
}
