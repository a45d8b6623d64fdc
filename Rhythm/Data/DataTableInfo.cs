/*
 * Groups what one data table needs for a model type: its builder, options, data source, query
 * provider, and a handler that turns criteria and pagination into the response object.
 */
using Rhythm.Data.Linq;
using Rhythm.Data.Linq.Dynamaic;
using Rhythm.Web.Html;
using System;
using System.Linq.Expressions;

namespace Rhythm.Data
{
    public class DataTableInfo<TModel> where TModel : class
    {
        public DataTableBuilder<TModel> DataTableBuilder;
        public DataTableOptions<TModel> Options;
        public Type ModelType;
        public DataSourceOptions<TModel> DataSource;
        public IXQueryProvider<TModel> QueryProvider;
        public Func<DataTableInfo<TModel>, AdvancedCriteriaDef, PaginationConfiguration2, object> Handler;
    }
}
