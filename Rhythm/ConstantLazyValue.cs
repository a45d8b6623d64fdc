namespace Rhythm
{
    using System;

    /// <summary>
    /// A constant lazy value (no calculation at all)
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public sealed class ConstantLazyValue<T> : ILazyValue<T>
    {
        /// <summary>
        /// Value is fixed at construction, so there is nothing to compute.
        /// </summary>
        private readonly bool allowSet;
        private T value;
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConstantLazyValue{T}"/> class.
        /// </summary>
        /// <param name="value">The constant value.</param>
        /// <param name="allowSet"></param>
        public ConstantLazyValue(T value, bool allowSet = true)
        {
            this.value = value;
            this.allowSet = allowSet;
        }

        /// <summary>
        /// disposes this instance
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both paths clear the value; after disposal GetValue returns default(T).
        /// </summary>
        private void Dispose(bool disposing)
        {
            this.value = default(T);
            this.isDisposed = true;
        }

        public T GetValue()
        {
            return this.value;
        }

        public void SetValue(T value)
        {
            if (!allowSet)
            {
                throw new NotSupportedException();
            }

            this.value = value;
        }

        object ILazyValue.GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// A value that is not a T throws InvalidCastException. Null throws NullReferenceException
        /// when T is a value type.
        /// </summary>
        public void SetValue(object value)
        {
            this.value = (T)value;
        }

        /// <summary>
        /// Always true and never faulted, because the value exists from construction.
        /// </summary>
        public bool IsCreated
        {
            get
            {
                return true;
            }
        }
        public Exception Exception
        {
            get { return null; }
        }
    }
}
