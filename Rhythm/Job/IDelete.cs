namespace Rhythm.Job
{
    /// <summary>
    /// 删除操作
    /// </summary>
	public interface IDelete
	{
        /// <summary>
        /// An untyped payload that consumers cast to the expected type.
        /// </summary>
        object Value { get; set; }
    }
}
