namespace Rhythm
{
    using NHibernate;
    using System;

    /// <summary>
    /// Derives from HibernateException, so existing NHibernate error handlers also catch conversion
    /// failures.
    /// </summary>
    [Serializable]
    public class UserTypeDataException : HibernateException
    {
    //
    // 摘要:
    //     初始化 UserTypeDataException 类的新实例。
    public UserTypeDataException()
    {
    }

    //
    // 摘要:
    //     使用指定的错误信息初始化 UserTypeDataException 类的新实例。
    //
    // 参数:
    //   message:
    //     描述错误的信息。
    public UserTypeDataException(string message) : base(message)
    {
    }

    //
    // 摘要:
    //     使用对作为此异常原因的内部异常的指定错误信息和引用初始化 UserTypeDataException 类的新实例。
    //
    // 参数:
    //   message:
    //     解释异常原因的错误信息。
    //
    //   innerException:
    //     导致当前异常的异常，或者如果未指定内部异常，则为 null 引用（在 Visual Basic 中为 Nothing）。
    public UserTypeDataException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Column "Age", data 42 and message "bad" give "Error convert db data, column 'Age', data 42,
    /// bad"; null data prints as "null".
    /// </summary>
    public UserTypeDataException(string column, object data, string message, Exception innerException) : base($"Error convert db data, column '{column}', data {(data == null ? "null" : data.ToString())}, {message}", innerException) { }
    }
}
