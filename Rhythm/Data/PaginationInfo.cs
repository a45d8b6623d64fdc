using System;

namespace Rhythm.Data
{
    /// <summary>
    /// The page a result holds and the total row count; pages are 1-based.
    /// </summary>
    public class PaginationInfo
    {
        private readonly int pageNumber;
        private readonly int pageSize;

        /// <summary>
        /// A page size of 0 or less means the whole result is one page.
        /// </summary>
        public PaginationInfo(int pageNumber, int pageSize, int total)
        {
            this.pageNumber = pageNumber < 1 ? 1 : pageNumber;
            this.pageSize = pageSize > 0 ? pageSize : total;
            Total = total;
        }

        /// <summary>
        /// Derives the page from the offset, e.g. skip 40 with take 20 is page 3; a null
        /// pagination means one page of everything.
        /// </summary>
        public PaginationInfo(IPagination pagination, int total)
            : this(pagination == null || pagination.TakeCount <= 0 ? 1 : pagination.SkipCount / pagination.TakeCount + 1,
                   pagination == null ? 0 : pagination.TakeCount, total)
        {
        }

        /// <summary>
        /// 总条数
        /// </summary>
        public int Total { get; }

        /// <summary>
        /// Pages needed for the total, e.g. 41 rows of 20 give 3; no rows give 0.
        /// </summary>
        public int GetPageCount()
        {
            return pageSize <= 0 ? 0 : (Total + pageSize - 1) / pageSize;
        }

        /// <summary>
        /// The maximum is the page size itself, so the page size is never capped here.
        /// </summary>
        public PagingPagination ToPagingPagination()
        {
            var size = Math.Max(pageSize, 1);
            return new PagingPagination(pageNumber, size, size);
        }
    }
}
