namespace Rhythm.Startup
{
    /// <summary>
    /// 初始化组件。
    /// </summary>
	public interface IInitComponentEvent<out TComponent>
    {
        /// <summary>
        /// 组件。
        /// </summary>
        TComponent Component { get; }
		/// <summary>
		/// Text used to describe the event in traces.
		/// </summary>
		string Message { get; }
	}
}
