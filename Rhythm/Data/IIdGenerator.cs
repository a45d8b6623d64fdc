using System;

namespace Rhythm.Data
{
    /// <summary>
    /// 定义键值生成器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IIdGenerator<T>
    {
        /// <summary>
        /// Makes an id from the given time; the other overload takes no time.
        /// </summary>
        T Generate(DateTime time);
        T Generate();
    }
}
