/*
 * Pages entities of T by LINQ predicate or HQL string, returning the total and at most pageSize
 * items, with null data when nothing matches.
 */
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Type;
using Rhythm.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm
{
	public partial class RepositoryBase<T> where T : class
    {
        public PaginatedResult<T> PageOf(int page, int pageSize)
        {
            return PageOf(queryAllString, page, pageSize);
        }

        #region 自定义查询

        /// <summary>
        /// Counts, then skips (page - 1) * pageSize rows; pages of 1 or less start at row 0, but
        /// the page passes to the result unchanged.
        /// </summary>
        protected internal PaginatedResult<T> PageOf(System.Linq.Expressions.Expression<Func<T, bool>> expression, int page, int pageSize)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			var query = Session.Query<T>().Where(expression);

			int total = query.Count();
			var data = total == 0 ? null : query.Skip(page <= 1 ? 0 : (page - 1) * pageSize).Take(pageSize).ToList();

			return new PaginatedResult<T>(page, pageSize, total, data);
		}

		protected internal PaginatedResult<T> PageOf(string queryString, int page, int pageSize)
		{
			if (queryString == null)
			{
				throw new ArgumentNullException("queryString");
			}

			return Q(queryString, page, pageSize);
		}

		/// <summary>
		/// Runs the CreateCountQuery count and returns early with no data when it's 0, so the page
		/// query isn't sent; page 2 of size 10 starts at row 10. The long total is cast to int.
		/// </summary>
		private PaginatedResult<T> Q(string queryString, int page, int pageSize)
		{
			if (page < 1)
			{
				page = 1;
			}
			int firstResult = (page - 1) * pageSize;
			long total = CreateCountQuery(queryString).SetFirstResult(0).SetMaxResults(1).FutureValue<long>().Value;

			if (total == 0L)
			{
				return new PaginatedResult<T>(page, pageSize, 0, null);
			}

			IFutureEnumerable<T> future = Session.CreateQuery(queryString).SetFirstResult(firstResult).SetMaxResults(pageSize).Future<T>();

			if (future == null)
			{
				return new PaginatedResult<T>(page, pageSize, (int)total, null);
			}

			var data = future is IList<T> list ? list : future.ToList();

			return new PaginatedResult<T>(page, pageSize, (int)total, data);
		}
		#endregion
	}
}
