/*
 * Base for lazily produced values bound to a context. GetValue asks the subclass through
 * TryGetValue and caches the first success. SetValue pushes a value through OnSetValue and then
 * caches it. Dispose disposes a cached IDisposable value and makes later reads throw.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// 基本的对象依赖项
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public abstract class LazyValueBase<T> : ILazyValue<T>
    {
        protected IContext context;

        private Cache<T> cached;

        private bool isDisposed = false;

        public LazyValueBase(IContext context)
        {
            this.context = context;
        }

        /// <summary>释放对象</summary>
        public void Dispose()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>释放对象</summary>
        /// <param name="disposing">释放托管资源</param>
        private void Dispose(bool disposing)
        {
            var model = cached.Value;

            if (null != model && model is IDisposable)
            {
                ((IDisposable)model).Dispose();
            }

            // Resetting the cache drops the reference to the disposed value.
            this.cached = default(Cache<T>);
            this.isDisposed = true;
        }

        protected abstract bool TryGetValue(out T value);

        protected abstract void OnSetValue(T value);

        /// <summary>
        /// 是否已经执行创建
        /// </summary>
        public bool IsCreated { get; private set; }

        public Exception Exception { get; private set; }

        public T GetValue()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(typeof(T).FullName);
            }

            if (cached.Cached)
            {
                return cached.Value;
            }

            T value;
            try
            {
                // A false result is not cached, so the next call runs TryGetValue again. IsCreated
                // stays false until one call succeeds.
                if (this.TryGetValue(out value))
                {
                    this.IsCreated = true;
                    this.cached = new Cache<T>(value);
                    return value;
                }
                else
                {
                    return default(T);
                }
            }
            catch(Exception ex)
            {
                // The failure is kept in Exception for later inspection and rethrown unchanged
                // with its original stack.
                this.Exception = ex;
                throw;
            }
        }

        public virtual void SetValue(T value)
        {
            // OnSetValue runs first, so if it throws the cache keeps its old value. This path
            // never sets IsCreated.
            this.OnSetValue(value);
            this.cached = new Cache<T>(value);
        }

        object ILazyValue.GetValue()
        {
            return GetValue();
        }

        public void SetValue(object value)
        {
            // The cast throws InvalidCastException when value is not a T. Null passes only when T
            // is a reference or nullable type.
            SetValue((T)value);
        }
    }
}
