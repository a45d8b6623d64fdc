/*
 * Turns a DataTables request into query criteria. Parse fills in pagination only when the criteria
 * has none yet, then calls ParseOrder. ParseOrder maps each order entry's column index to the
 * FullName of the configured column at that position and puts the results in a new OrderBys list.
 * An entry with a missing key, a non-numeric index or an index outside the column list is skipped.
 * A dir value other than asc or desc throws.
 */
using Rhythm.Data.Linq;
using Rhythm.Web.Html;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data
{
    public class DataTableUtility
    {

        public static void Parse<TModel>(DataTableInfo<TModel> info, DataTableQueryParams @params, AdvancedCriteriaDef criteria) where TModel : class
        {
            // A pagination that was already bound on the criteria takes precedence over start and
            // length.
            if (criteria.Pagination == null)
            {
                // DataTables sends length -1 for "all rows": take the most allowed.
                criteria.Pagination = new Pagination(@params.start, @params.length > 0 ? @params.length : 1000, 1000);
            }
            ParseOrder(info, @params, criteria);
        }

        public static void ParseOrder<TModel>(DataTableInfo<TModel> info, DataTableQueryParams @params, AdvancedCriteriaDef criteria) where TModel : class
        {
            var cols = info.Options.Columns;
            // With no configured columns, no index can be resolved, so OrderBys keeps whatever it
            // held before.
            if (cols == null)
            {
                return;
            }

            var m = @params.Order;
            if (m != null && m.Count > 0)
            {
                // The list is replaced only when the request sends at least one order entry.
                // Entries that fail to parse are dropped, so the list may end up empty.
                var lst = criteria.OrderBys = new List<OrderByDef>();
                for (int it = 0; it < m.Count; it++)
                {
                    if (TryParseOrder(m[it], cols, out var o))
                    {
                        lst.Add(o);
                    }
                }
            }
        }

        private static bool TryParseOrder<TModel>(Dictionary<string, string> ord, DataTableColumnSetOptions<TModel> info, out OrderByDef def) where TModel : class
        {
            def = null;

            if (!TryParseOrder(ord, out int col, out var dir))
            {
                return false;
            }

            // Example: with 3 columns, an index of 3 or -1 is rejected, while an index of 2 maps
            // to the third column's FullName.
            if (col < 0 || info.Columns.Count <= col)
            {
                return false;
            }

            def = new OrderByDef
            {
                Key = info.Columns[col].FullName,
                Direction = dir
            };
            return true;
        }

        public static bool TryParseOrder(Dictionary<string, string> orderDef, out int columnIndex, out OrderDirection dir)
        {
            columnIndex = -1;
            dir = OrderDirection.None;

            if (!orderDef.TryGetValue("column", out var colstr))
            {
                return false;
            }

            if (!Int32.TryParse(colstr, out columnIndex))
            {
                return false;
            }

            string dirstr;
            if (!orderDef.TryGetValue("dir", out dirstr))
            {
                return false;
            }

            // The comparison ignores case, so "ASC" and "Desc" are both accepted.
            if (String.Compare(dirstr, "asc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                dir = OrderDirection.Asc;
            }
            else if (String.Compare(dirstr, "desc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                dir = OrderDirection.Desc;
            }
            else
            {
                // Unlike a missing key, an unknown direction raises an exception instead of
                // returning false, and that exception passes out through ParseOrder and Parse.
                throw new ArgumentException("Could not convert '{0}' to enum {1}".FormatWith(dirstr, typeof(OrderDirection).FullName), nameof(orderDef));
            }
            return true;
        }

    }



}
