using System.Collections;
using System.Collections.Generic;
using Rhythm;
using Rhythm.Data;

/// <summary>
/// One page of items plus its paging information; enumerating it walks the items.
/// </summary>
public interface IPaginatedResult : IEnumerable
{
    /// <summary>
    /// 获取结果集合
    /// </summary>
    IEnumerable Items { get; }

    /// <summary>
    /// 获取结果集合
    /// </summary>
    IDictionary<object, object> CustomItems { get; set; }

    /// <summary>
    /// 获取分页信息
    /// </summary>
    PaginationInfo Pagination { get; }
}
