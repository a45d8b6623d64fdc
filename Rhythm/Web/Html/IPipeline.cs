namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示从 TIn 到 TOut 的处理管道。
    /// </summary>
    /// <typeparam name="TIn">管道的处理目标类型。</typeparam>
    /// <typeparam name="TOut">管道的处理结果类型。</typeparam>
    public interface IPipeline<TIn, TOut>
    {
        /// <summary>
        /// 处理管道处理目标数据，处理结果将通过 return 返回。
        /// </summary>
        /// <param name="arg">管道的处理目标。</param>
        TOut Process(TIn arg);
    }
}
