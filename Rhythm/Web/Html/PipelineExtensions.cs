namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示针对管道的用途性扩展。
    /// </summary>
    public static class PipelineExtensions
    {
        /// <summary>
        /// 添加字符串最大长度处理管道。
        /// </summary>
        /// <typeparam name="T">生成器类型。</typeparam>
        /// <param name="builder">调用此方法的对象。</param>
        /// <param name="maxLength">字符串的最大长度。</param>
        public static T MaxLength<T>(this T builder, int maxLength) where T : IPipelineContainer
        {
            // Each call adds another pipeline, so calling it twice chains two length limits.
            var pipeline = new StringMaxLengthPipeline();
            pipeline.MaxLength = maxLength;
            // The type arguments string, string make this pipeline act only where the value being
            // processed is a string.
            builder.AddPipeline<string, string>(pipeline);
            return builder;
        }

        /// <summary>
        /// 添加时间格式化处理管道。
        /// </summary>
        /// <typeparam name="T">生成器类型。</typeparam>
        /// <param name="builder">调用此方法的对象。</param>
        /// <param name="format">将 DateTime 转换为 string 的格式。</param>
        public static T DateTimeFormat<T>(this T builder, string format) where T : IPipelineContainer
        {
            // A null format is allowed here; DateTimeFormatPipeline then outputs the long date
            // string.
            var pipeline = new DateTimeFormatPipeline();
            pipeline.Format = format;
            // The pipeline is registered for DateTime input, so it acts only where the value is a
            // DateTime.
            builder.AddPipeline<System.DateTime, string>(pipeline);
            return builder;
        }
    }
}
