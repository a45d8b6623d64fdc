using System;

namespace Rhythm
{
    /// <summary>
    /// A value created on first read and kept for the life of its context.
    /// </summary>
    public interface ILazyValue : IDisposable
    {
        object GetValue();

        void SetValue(object value);

        bool IsCreated { get; }

        Exception Exception { get; }
    }

    public interface ILazyValue<T> : ILazyValue
    {
        new T GetValue();

        void SetValue(T value);
    }
}
