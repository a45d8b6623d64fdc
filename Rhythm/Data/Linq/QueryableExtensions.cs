/*
 * Paging helpers for IQueryable. An HqlDynamicQueryable pages through its own PageOf. Any other
 * queryable is counted, then cut down with the pagination's SkipCount and TakeCount. The total and
 * the items are returned together in a PaginatedResult.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Rhythm.Linq;
using System.Runtime.Serialization.Json;

namespace Rhythm.Data.Linq
{
    public static class QueryableExtensions
    {
        public static PaginatedResult<T> PageOf<T>(this IQueryable<T> queryable,int page, int pageSize) where T:class
        {
            return queryable.ToPaginatedList(new PagingPagination(page, pageSize, 1000));
        }

        public static PaginatedResult<T> PageOf<T>(this IQueryable<T> queryable, IPagination pagination)where T:class
        {
            return queryable.ToPaginatedList(pagination);
        }

        public static PaginatedResult<T> ToPaginatedList<T>(this IQueryable<T> queryable, IPagination pagination)
               where T : class
        {
            if (pagination == null) throw new System.ArgumentNullException("pagination");

            if (queryable is HqlDynamicQueryable<T>)
            {
                return ((HqlDynamicQueryable<T>)queryable).PageOf(pagination);
            }
            else
            {
                // The count runs before any skip or take, so it is the full total; a zero total
                // skips the page query and returns null items.
                int count = queryable.Count();
                if (count == 0)
                {
                    return new PaginatedResult<T>(pagination, 0, null);
                }
                var list = queryable.SetPagination(pagination).ToList();

                return new PaginatedResult<T>(pagination, count, list);
            }

        }
        public static IQueryable<T> SetPagination<T>(this IQueryable<T> queryable, IPagination pagination) where T : class
        {
            // Skip comes before Take so the window starts at SkipCount; skip 20 and take 10 return
            // rows 21 to 30.
            return queryable.Skip(pagination.SkipCount).Take(pagination.TakeCount);
        }
    }
}
