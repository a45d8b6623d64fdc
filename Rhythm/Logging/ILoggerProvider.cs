using System;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// 日志记录器提供者
    /// </summary>
    public interface ILoggerProvider
    {
        /// <summary>
        /// Prepares the backend; loggers handed out before it completes may not write yet.
        /// </summary>
        Task InitializeAsync();

        ILogger For(Type type);

        ILogger For(string name);

        ILogger For<T>();
    }
}
