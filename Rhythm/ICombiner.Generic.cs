/*
 * Typed ICombiner that hides the object-based overloads and merges two values, or a sequence, into
 * one.
 */
namespace Rhythm{
    using System.Collections.Generic;

    /// <summary>
    /// 指示某类型实现合并操作。
    /// </summary>
    /// <typeparam name="T">合并的类型。</typeparam>
    public interface ICombiner<T>: ICombiner
    {
        new T Combine(T obj1, T obj2);
        new T Combine(IEnumerable<T> collection);
    }
}
