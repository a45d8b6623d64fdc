using System;

namespace Rhythm
{
    /// <summary>
    /// delegated instance
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class DelegatedLazyValue<T> : ILazyValue<T>
    {
        private readonly IContext context;
        /// <summary>
        /// Gets a Taken with Context filled in, writes Result, and returns true to cache it. If it
        /// returns false, the Result is still returned but not cached, so the getter runs again on
        /// the next call.
        /// </summary>
        private readonly Func<Taken, bool> getter;
        private readonly Action<IContext, T> setter;
        /// <summary>
        /// default(Cache&lt;T&gt;) means nothing is cached.
        /// </summary>
        private Cache<T> cached;
        private bool isDisposed = false;

        /// <summary>
        /// internal used.
        /// </summary>
        public class Taken
        {
            /// <summary>
            ///gets the context
            /// </summary>
            public IContext Context { get; set; }

            /// <summary>
            /// gets the result
            /// </summary>
            public T Result { get; set; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedLazyValue{T}"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="getter">The creator delegate.</param>
        /// <param name="setter">The setter delegate, could be null.</param>
        public DelegatedLazyValue(IContext context, Func<Taken, bool> getter,
            Action<IContext, T> setter = null)
        {
            this.context = context;
            this.getter = getter;
            this.setter = setter;
        }

        /// <summary>
        /// Disposes this instance and the cached value if it is disposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes only the cached value, whether it came from the getter or from SetValue.
        /// Results that were returned but not cached are left to the caller.
        /// </summary>
        private void Dispose(bool disposing)
        {

            var item = this.cached.Value;
            if (item != null && item is IDisposable)
            {
                ((IDisposable)item).Dispose();
            }

            this.cached = default(Cache<T>);
            this.isDisposed = true;


        }

        public T GetValue()
        {
            // After disposal every read throws, naming T.
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(typeof(T).FullName);
            }

            if (cached.Cached)
            {
                return cached.Value;
            }

            // A fresh Taken is made for each attempt, so a failed or uncached run leaves nothing
            // behind.
            var taken = new Taken() { Context = context };
            try
            {
                if (getter.Invoke(taken))
                {
                    IsCreated = true;
                    this.cached = new Cache<T>(taken.Result);
                }
            }
            catch (Exception e)
            {
                // The exception is recorded and rethrown. Nothing is cached, so the next read
                // calls the getter again.
                Exception = e;
                throw;
            }
            return taken.Result;

        }

        public void SetValue(T value)
        {
            // Caches first, so reads see the new value even if the setter throws. A null setter
            // means the value is only cached.
            this.cached = new Cache<T>(value);

            if (setter != null)
            {
                setter(this.context, value);
            }
        }

        /// <summary>
        /// Goes through the typed path, so the disposal check and caching apply.
        /// </summary>
        object ILazyValue.GetValue()
        {
            return ((ILazyValue<T>)this).GetValue();
        }

        public void SetValue(object value)
        {
            ((ILazyValue<T>)this).SetValue((T)value);
        }

        public bool IsCreated { get; private set; }
        public Exception Exception { get; private set; }
    }
}
