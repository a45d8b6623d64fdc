#nullable enable
using System.Linq.Expressions;

namespace Rhythm
{
    /// <summary>
    /// 聚合分页结果
    /// </summary>
    /// <typeparam name="TAggregatRoot">聚合根</typeparam>
    /// <typeparam name="TItem">项实体</typeparam>
    public class AggregatPaginatedResult<TAggregatRoot,TItem>
    {

        /// <summary>
        /// 聚合根
        /// </summary>
        public TAggregatRoot AggregatRoot {get;set;}
        /// <summary>
        /// 项
        /// </summary>
        public IPaginatedResult<TItem> Items {get;set;}
    }
}
