namespace Rhythm
{
    using System;
    /// <summary>
    /// Derives straight from Exception, not HibernateException, so handlers that catch only
    /// NHibernate errors will not catch a failed repository setup caused by an invalid type.
    /// </summary>
    [Serializable]
    /// <summary>
    /// 仓库初始化失败因为类型无效
    /// </summary>
    public class RepositoryInitException : Exception {
        //
        // 摘要:
        //     初始化 Rhythm.RepositoryInitException 类的新实例。
        public RepositoryInitException() { }
        //
        // 摘要:
        //     使用指定的错误信息初始化 Rhythm.RepositoryInitException 类的新实例。
        //
        // 参数:
        //   message:
        //     描述错误的消息。
        public RepositoryInitException(string message) : base(message) { }
        //
        // 摘要:
        //     使用指定的错误消息和对作为此异常原因的内部异常的引用来初始化 Rhythm.RepositoryInitException 类的新实例。
        //
        // 参数:
        //   message:
        //     解释异常原因的错误消息。
        //
        //   innerException:
        //     导致当前异常的异常；否则，为一个 null 引用（在 Visual Basic 中为 Nothing）。
        public RepositoryInitException(string message, Exception innerException) : base(message, innerException) { }
    }
}
