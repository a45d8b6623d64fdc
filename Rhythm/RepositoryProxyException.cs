namespace Rhythm
{
    using System;
    /// <summary>
    /// Derives straight from Exception, unlike UserTypeDataException, so a catch for
    /// HibernateException misses a failed repository-to-proxy swap; catch this type or Exception
    /// explicitly.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 仓库替换失败
    /// </summary>
    public class RepositoryProxyException : Exception {
        //
        // 摘要:
        //     初始化 Rhythm.RepositoryProxyException 类的新实例。
        public RepositoryProxyException() { }
        //
        // 摘要:
        //     使用指定的错误信息初始化 Rhythm.RepositoryProxyException 类的新实例。
        //
        // 参数:
        //   message:
        //     描述错误的消息。
        public RepositoryProxyException(string message) : base(message) { }
        //
        // 摘要:
        //     使用指定的错误消息和对作为此异常原因的内部异常的引用来初始化 Rhythm.RepositoryProxyException 类的新实例。
        //
        // 参数:
        //   message:
        //     解释异常原因的错误消息。
        //
        //   innerException:
        //     导致当前异常的异常；否则，为一个 null 引用（在 Visual Basic 中为 Nothing）。
        public RepositoryProxyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
