using System.Collections;
using System.Collections.Generic;
using Rhythm.Data;

namespace Rhythm
{
    /// <summary>
    /// One page of items with its paging information. Callers pass null items when nothing
    /// matched; they are kept as an empty list so readers need no null check.
    /// </summary>
    public class PaginatedResult<T> : IPaginatedResult<T>
    {
        public PaginatedResult(int page, int pageSize, int total, IList<T> items)
            : this(new PaginationInfo(page, pageSize, total), items)
        {
        }

        public PaginatedResult(IPagination pagination, int total, IList<T> items)
            : this(new PaginationInfo(pagination, total), items)
        {
        }

        private PaginatedResult(PaginationInfo pagination, IList<T> items)
        {
            Pagination = pagination;
            Items = items ?? new List<T>();
        }

        /// <summary>
        /// 获取结果集合
        /// </summary>
        public IList<T> Items { get; }

        IEnumerable IPaginatedResult.Items
        {
            get { return Items; }
        }

        /// <summary>
        /// 获取结果集合
        /// </summary>
        public IDictionary<object, object> CustomItems { get; set; }

        /// <summary>
        /// 获取分页信息
        /// </summary>
        public PaginationInfo Pagination { get; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
