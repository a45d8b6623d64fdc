namespace Rhythm.Job
{
    /// <summary>
    /// 创建操作
    /// </summary>
	public interface ICreate
	{
        /// <summary>
        /// Typed as object, so consumers cast to the concrete type.
        /// </summary>
        object Value { get; set; }
    }
}
