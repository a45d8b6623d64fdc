using Rhythm;

namespace Rhythm
{
    /// <summary>
    /// 定义上下文提供者的行为
    /// </summary>
    public interface IContextProvider
    {

        /// <summary>
        /// 当前上下文
        /// </summary>
        IContext Context { get; set; }
    }
}
