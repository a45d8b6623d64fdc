namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示可以添加处理管道的对象，如 DataTable 的列生成器。
    /// </summary>
    public interface IPipelineContainer
    {
        /// <summary>
        /// Adds a pipeline after those already added; its input takes the previous one's output.
        /// </summary>
        void AddPipeline<TIn, TOut>(IPipeline<TIn, TOut> pipeline);
    }
}
