/*
 * Helpers for lazy values and disposal: SessionLazyValue opens an NHibernate session from its
 * factory when the base class asks for a value, LazyValueDisposeProxy passes a lazy value's reads
 * and writes through but sends Dispose to a callback, and DisposableProxy runs an action when
 * disposed.
 */
using System;
using NHibernate;

namespace Rhythm
{
    /// <summary>
    /// A session opened on first read and closed when disposed.
    /// </summary>
    public sealed class SessionLazyValue : LazyValueBase<ISession>
    {
        private readonly ISessionFactory sessionFactory;

        public SessionLazyValue(ISessionFactory sessionFactory, IContext context) : base(context)
        {
            this.sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        protected override bool TryGetValue(out ISession value)
        {
            // Each call opens a new session and reports success; how often it is called is up to
            // LazyValueBase.
            value = sessionFactory.OpenSession();
            return true;
        }

        protected override void OnSetValue(ISession value)
        {
        }
    }

    /// <summary>
    /// Forwards to a lazy value; disposing runs the callback instead.
    /// </summary>
    public sealed class LazyValueDisposeProxy<T> : ILazyValue<T>
    {
        private readonly ILazyValue<T> value;
        private readonly Action<ILazyValue<T>> dispose;

        public LazyValueDisposeProxy(ILazyValue<T> value, Action<ILazyValue<T>> dispose)
        {
            this.value = value ?? throw new ArgumentNullException(nameof(value));
            this.dispose = dispose ?? throw new ArgumentNullException(nameof(dispose));
        }

        public bool IsCreated => value.IsCreated;

        public Exception Exception => value.Exception;

        public T GetValue() => value.GetValue();

        public void SetValue(T newValue) => value.SetValue(newValue);

        object ILazyValue.GetValue() => value.GetValue();

        /// <summary>
        /// The cast to T means a value of another type throws InvalidCastException.
        /// </summary>
        void ILazyValue.SetValue(object newValue) => value.SetValue((T)newValue);

        /// <summary>
        /// The wrapped value goes to the callback, which alone decides whether it is disposed.
        /// </summary>
        public void Dispose() => dispose(value);
    }

    [Serializable]
    public class ContextSessionException : Exception
    {
        public ContextSessionException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Runs an action when disposed.
    /// </summary>
    public sealed class DisposableProxy : IDisposable
    {
        private Action action;

        public DisposableProxy(Action action)
        {
            this.action = action;
        }

        public void Dispose()
        {
            // Clearing the field before invoking makes a second Dispose do nothing, so the action
            // runs at most once even if it throws.
            var a = action;
            action = null;
            a?.Invoke();
        }
    }
}
