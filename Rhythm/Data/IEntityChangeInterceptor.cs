/*
 * Exposes one settable flag that implementers use to report or mark pending field changes.
 */
namespace Rhythm.Data
{
    /// <summary>
    /// 定义发字段中是否包含更改
    /// </summary>
    public interface IEntityChangeInterceptor
    {
        bool HasChange { get; set; }
    }
}
