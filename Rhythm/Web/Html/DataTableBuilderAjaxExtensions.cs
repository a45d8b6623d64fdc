/*
 * Turns a data table into an ajax one served by a shared query endpoint. Each Ajax overload
 * settles a data source and calls Set, which points the table's ajax URL at the endpoint with the
 * table's UniqueId and files a DataTableInfo and a pre-handler under that id. The pre-handler
 * filed under an id parses the table's query parameters into criteria and calls Handle. Handle
 * runs the query within the current work context and shapes the page as DataTableJson, whose rows
 * ConvertData builds column by column. CommonBuilder fills in a property option's reflected
 * details from its expression.
 */
using Rhythm.Collections;
using Rhythm.Data;
using Rhythm.Data.Dynamaic;
using Rhythm.Data.Linq;
using Rhythm.Data.Linq.Dynamaic;
using Rhythm.Linq;
using Rhythm.Reflection;
using Rhythm.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// Per model type, the tables registered by Set, keyed by UniqueId.
    /// </summary>
    internal class DataTableOptionMap<TModel> where TModel : class
    {
        public static readonly ConcurrentDictionary<string, DataTableInfo<TModel>> Map = new ConcurrentDictionary<string, DataTableInfo<TModel>>();
    }

    public static class DataTableBuilderAjaxExtensions
    {
        /// <summary>
        /// Pre-handlers keyed by UniqueId across all model types, so a caller holding only the id
        /// string can reach the typed handling; each takes the id, the query parameters, optional
        /// criteria and the paging configuration.
        /// </summary>
        public static readonly ConcurrentDictionary<string, Func<string, DataTableQueryParams, AdvancedCriteriaDef, PaginationConfiguration2, object>> PreHandlerMap = new ConcurrentDictionary<string, Func<string, DataTableQueryParams, AdvancedCriteriaDef, PaginationConfiguration2, object>>();

        public static DataTableBuilder<TModel> Ajax<TModel>(this DataTableBuilder<TModel> builder) where TModel : class
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            // When the table has no data source, a new one is made; it goes only into the
            // registered info and is not stored back into the builder's options.
            var ds = builder.Options.DataSource ?? new DataSourceOptions<TModel>();
            if (ds.QueryProvider == null)
            {
                ds.QueryProvider = XQueryProviderManager.Default.Of<TModel>();
            }

            Set(builder, ds);

            return builder;
        }

        /// <summary>
        /// Uses the given data source as it is: unlike the parameterless overload, this one does
        /// not fill in a missing query provider.
        /// </summary>
        public static DataTableBuilder<TModel> Ajax<TModel>(this DataTableBuilder<TModel> builder, DataSourceOptions<TModel> ds) where TModel : class
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            if (ds == null)
            {
                throw new ArgumentNullException(nameof(ds));
            }

            Set(builder, ds);

            return builder;
        }


        /// <summary>
        /// Wraps the provider in a fresh data source, so any data source configured on the table is
        /// not used.
        /// </summary>
        public static DataTableBuilder<TModel> Ajax<TModel>(this DataTableBuilder<TModel> builder, IXQueryProvider<TModel> queryProvider) where TModel : class
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            if (queryProvider == null)
            {
                throw new ArgumentNullException(nameof(queryProvider));
            }

            Set(builder, new DataSourceOptions<TModel>() { QueryProvider = queryProvider });

            return builder;
        }

        static void Set<TModel>(DataTableBuilder<TModel> builder, DataSourceOptions<TModel> ds) where TModel : class
        {
            // The URL carries the UniqueId, which lets the endpoint find this table's entries in
            // the two maps filled below.
            builder.Options.AjaxDataSourceUrl = VirtualPathUtility.CombineWithWebRoot("Management/XQuery/DataTableQuery?id=" + builder.Options.UniqueId);

            // Handler is set to Handle; the pre-handler calls it through info, so whatever Handler
            // holds at call time is what runs.
            var info = new DataTableInfo<TModel>()
            {
                DataTableBuilder = builder,
                Options = builder.Options,
                DataSource = ds,
                QueryProvider = ds.QueryProvider,
                ModelType = TypeTable<TModel>.Type,

                Handler = Handle
            };
            // TryAdd keeps the first registration for an id. Building a table again with the same
            // UniqueId leaves the earlier info and pre-handler in place, including the earlier
            // data source.
            DataTableOptionMap<TModel>.Map.TryAdd(builder.Options.UniqueId, info);
            PreHandlerMap.TryAdd(builder.Options.UniqueId, (id, @params, criteria, cfg) =>
            {
                // A null criteria becomes an empty one, so Parse always has an object to fill and
                // Handle's null check does not throw.
                criteria = criteria ?? new AdvancedCriteriaDef();
                DataTableUtility.Parse(info, @params, criteria);
                return info.Handler(info, criteria, cfg);
            });

        }

        static object Handle<TModel>(DataTableInfo<TModel> info, AdvancedCriteriaDef criteria, PaginationConfiguration2 cfg) where TModel : class
        {
            if (criteria == null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }

            var parsedCriteria = UT.ParseCriteria(criteria, cfg);


            var bd = info.DataSource;
            PaginatedResult<TModel> result;
            // The data source's repository queries on the session of the current work context.
            using (WorkContext.Current.Attach((IRepository)bd.QueryProvider))
            {
                result = DynamicQueryUtility.Query2(bd, parsedCriteria);
            }

            var jsonData = ConvertData(info, result);



            var pagination = result.Pagination;
            // Page number and size come from the converted paging form, while the totals come from
            // the pagination itself. All three total fields carry the same number, because no
            // filtered count is kept apart from the overall one.
            var ps = pagination.ToPagingPagination();
            return new DataTableJson
            {
                Page = ps.PageNumber,
                PageCount = pagination.GetPageCount(),
                Limit = ps.PageSize,
                recordsTotal = pagination.Total,

                iTotalRecords = pagination.Total,
                iTotalDisplayRecords = pagination.Total,
                Data = jsonData
            };
        }

        /// <summary>
        /// Builds one string array per item. Its cells are the key column's output if there is a
        /// key column, then the nav column's, then each regular column's. Example: with a key
        /// column, a nav column and three columns, each row has 5 cells, and the regular columns
        /// fill cells 2, 3 and 4.
        /// </summary>
        private static string[][] ConvertData<TModel>(DataTableInfo<TModel> info, PaginatedResult<TModel> p) where TModel : class
        {
            var cols = info.Options.Columns;
            var kc = cols.KeyColumn;
            var nc = cols.NavColumn;
            var clist = cols.Columns;

            var items = p.Items;

            // An empty page gives an empty array, not null.
            var m = new string[items.Count][];
            for (int r = 0; r < items.Count; r++)
            {
                var item = items[r];
                var line = m[r] = new string[clist.Count + (kc == null ? 0 : 1) + (nc == null ? 0 : 1)];

                int i = 0;

                if (kc != null)
                {
                    line[0] = kc.Output(item);
                    i++;
                }

                if (nc != null)
                {
                    // A nav column with a Url leaves its cell null; only one without a Url writes
                    // its output.
                    if (nc.Url == null)
                    {
                        line[i] = nc.Output(item);
                    }

                    // The slot is counted either way, so the regular columns start at the same
                    // index in every row.
                    i++;
                }

                for (int c = 0; c < clist.Count; c++)
                {
                    var col = clist[c];
                    line[i + c] = col.Output(item);
                }

            }

            return m;
        }




    }

    static class CommonBuilder
    {
        /// <summary>
        /// Fills in the unset parts of a property option from its expression. PropertyInfo comes
        /// first, because the declaring type, property type, name and both display attributes are
        /// all read from it. FullName and PropertyType are recomputed on every call; the other
        /// parts are set only when null, so values set beforehand win.
        /// </summary>
        public static void BuildProperty(this Rhythm.Data.Linq.IHasPropertyOptions op)
        {
            if (op.PropertyInfo == null)
            {
                op.PropertyInfo = op.Expression.GetProperty();
            }
            if (op.DeclaringType == null)
            {
                op.DeclaringType = op.PropertyInfo.DeclaringType;
            }

            // Built from the expression body relative to DeclaringType, so a declaring type set by
            // hand changes the full name.
            op.FullName = op.Expression.Body.ContactModelPropertyVistHierarchyExpression(op.DeclaringType);
            op.PropertyType = op.PropertyInfo.PropertyType;

            if (op.Name == null)
            {
                op.Name = op.PropertyInfo.Name;
            }

            if (op.DisplayAttribute == null)
            {
                var dispAttr = op.PropertyInfo.GetDisplayAttribute();
                op.DisplayAttribute = dispAttr;
            }
            if (op.DisplayNameAttribute == null)
            {
                var dispNameAttr = op.PropertyInfo.GetAttribute<System.ComponentModel.DisplayNameAttribute>(true);
                op.DisplayNameAttribute = dispNameAttr;
            }
        }
    }

}
