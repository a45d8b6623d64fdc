/*
 * Two IPagination implementations describe which slice of a result set to fetch. Pagination stores
 * a plain offset and count, checked only in its constructor. PagingPagination keeps page number,
 * page size, offset and count in step through its setters, so the order in which they are set
 * decides the result.
 */
namespace Rhythm.Data
{
    using System;

    /// <summary>
    /// 分页
    /// </summary>
    public class Pagination : IPagination
    {
        public Pagination()
        {
        }

        /// <summary>
        /// Rejects a negative offset and a count below 1; maxMaxTakeCount is stored as given and is
        /// never applied to the count.
        /// </summary>
        public Pagination(int skip, int takeCount, int maxMaxTakeCount = 1000)
        {
            if (skip < 0)
            {
                throw new ArgumentException("skip must greater than 0", nameof(skip));
            }

            if (takeCount <= 0)
            {
                throw new ArgumentException("takeCount must greater than 1", nameof(takeCount));
            }

            SkipCount = skip;
            TakeCount = takeCount;
            MaxTakeCount = maxMaxTakeCount;
        }

        /// <summary>
        /// 起始位置
        /// </summary>
        public int SkipCount { get; set; }

        /// <summary>
        /// 获取条数
        /// </summary>
        public int TakeCount { get; set; }

        /// <summary>
        /// 单次最大获取数
        /// </summary>
        public int MaxTakeCount { get; set; }
    }

    /// <summary>
    /// 分页
    /// </summary>
    public class PagingPagination : IPagination
    {
        private int pageNumber;
        private int pageSize;
        /// <summary>
        /// Clamp limit read by the PageSize setter, separate from the MaxTakeCount property; only
        /// the page-number constructor assigns it, so elsewhere it stays 0 and no clamp applies.
        /// </summary>
        private int maxTakeCount;
        private int skip;
        private int takeCount;

        public PagingPagination()
        {
        }

        /// <summary>
        /// TakeCount must be assigned before SkipCount, because the SkipCount setter divides by
        /// takeCount to derive the page number.
        /// </summary>
        public PagingPagination(IPagination ipagination)
        {
            TakeCount = ipagination.TakeCount;
            SkipCount = ipagination.SkipCount;
            MaxTakeCount = ipagination.MaxTakeCount;
        }

        /// <summary>
        /// Page number 0 passes the check and is raised to 1 by the PageNumber setter. PageSize is
        /// set before PageNumber because the offset is computed from pageSize: page 3 of size 20
        /// gives skip 40, but with the order swapped it would be 0. A size of 5000 under the
        /// default limit becomes 1000.
        /// </summary>
        public PagingPagination(int pageNumber, int pageSize, int maxTakeCount = 1000)
        {
            if (pageNumber < 0)
            {
                throw new ArgumentException("pageNumber must greater than 0", nameof(pageNumber));
            }

            if (pageSize <= 0)
            {
                throw new ArgumentException("pageSize must greater than 1", nameof(pageSize));
            }

            if (maxTakeCount <= 0)
            {
                throw new ArgumentException("maxTakeCount", "maxTakeCount must greater than 1");
            }

            this.maxTakeCount = maxTakeCount;
            this.MaxTakeCount = maxTakeCount;
            this.PageSize = pageSize;
            this.PageNumber = pageNumber;
        }

        /// <summary>
        /// TakeCount goes through its setter, but the offset is written to the field directly, so
        /// the SkipCount check and page-number derivation are skipped and PageNumber stays 0.
        /// </summary>
        public static PagingPagination CreateByOffset(int skip, int takeCount, int maxTakeCount = 1000)
        {
            return new PagingPagination()
            {
                TakeCount = takeCount,
                skip = skip,
                MaxTakeCount = maxTakeCount
            };
        }

        /// <summary>
        /// 页数
        /// </summary>
        public int PageNumber
        {
            get
            {
                return this.pageNumber;
            }

            set
            {
                // Values below 1 become page 1, so the offset is never negative; page 4 of size 10
                // gives skip 30.
                this.pageNumber = value < 1 ? 1 : value;
                this.skip = (this.pageNumber - 1) * this.pageSize;
            }
        }

        /// <summary>
        /// 页大小
        /// </summary>
        public int PageSize
        {
            get
            {
                return this.pageSize;
            }

            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("PageSize must greater than 1", nameof(value));
                }

                // A positive limit caps the size; with the limit at 0, any positive size is kept.
                // Offset and page number are not recomputed here.
                this.pageSize = this.maxTakeCount > 0 && value > this.maxTakeCount ? this.maxTakeCount : value;
                this.takeCount = this.pageSize;
            }
        }

        /// <summary>
        /// 单次最大获取数
        /// </summary>
        public int MaxTakeCount { get; set; }

        /// <summary>
        /// 获取跳过的位置
        /// </summary>
        public int SkipCount
        {
            get
            {
                return this.skip;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Skip must greater than zero", nameof(value));
                }

                // The 1-based page number is derived by integer division, e.g. skip 40 with take 20
                // gives 3, and an offset of 0 gives 1. TakeCount must already be set, or this divides by
                // zero.
                this.pageNumber = value / this.takeCount + 1;
                this.skip = value;
            }
        }

        /// <summary>
        /// 获取行数
        /// </summary>
        public int TakeCount
        {
            get
            {
                return this.takeCount;
            }

            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("TakeCount must greater than 1", nameof(value));
                }

                this.takeCount = value;
                this.pageSize = value;
            }
        }
    }
}
