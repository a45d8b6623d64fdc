/*
 * Gives each thread at most one lazily created NHibernate session, kept in a [ThreadStatic]
 * LocalContext that pairs the SessionLazyValue with an isDisposed flag. Create needs the thread's
 * slot to be empty and fills it. TryGetOrCreate reuses a live slot or fills an empty one.
 * CurrentSession reads the session from the slot. The value returned by Create or by the creating
 * path of TryGetOrCreate is wrapped in a dispose proxy. That proxy checks the slot still holds the
 * same context, disposes the session and clears the slot. The required order is Create, use, then
 * dispose the returned value on the same thread before the next Create.
 */
#nullable enable
using System;
using System.Diagnostics;
using NHibernate;
using Rhythm;
using Rhythm.Core;
using Rhythm.Core.Hosting;
using Rhythm.Data;

namespace Rhythm
{
    /// <summary>
    /// NHibernate sessionLazyFactory
    /// 使用线程静态变量的session
    /// </summary>
    [DebuggerDisplay("dbName={_dbName}")]
    public sealed class ThreadStaticSessionLazyFactory : LazyValueFactoryBase<ISession>, ISessionLazyFactory
    {

        /// <summary>
        /// 线程本地上下文
        /// <remarks>
        /// 如果抛出线程未初始化的异常，先请调用<see cref="Create(IContext)"/>初始化，<br/>
        /// 之后必须要调用<see cref="ILazyValue{DATA}.Dispose"/>，清除线程静态变量，否则之后将出现<see cref="ContextSessionException"/>异常。
        /// </remarks>
        /// </summary>
        [ThreadStatic]
        static LocalContext? s_Current = null;

        /// <summary>
        /// Reads the calling thread's slot and throws ContextSessionException when it is empty, so
        /// callers need not check for null.
        /// </summary>
        private static LocalContext Current()
        {

            var current = GetCurrent();
            if (current == null)
            {
                throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local session not initialized, you should call Create(IContext) first.");
            }

            return current;

            
        }


        /// <summary>
        /// 获取当前上下文 
        /// </summary>
        /// <returns></returns>
        static LocalContext? GetCurrent()
        {
           
            // [ThreadStatic] storage: a context set on one thread is invisible to every other
            // thread, including continuations that resume elsewhere.
            return s_Current;


        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <param name="dbName"></param>
        public ThreadStaticSessionLazyFactory(NHibernate.ISessionFactory sessionFactory, string dbName)
        {


            // The session factory is required; dbName is only stored and shown by DebuggerDisplay.
            if (sessionFactory == null)
                throw new ArgumentNullException(nameof(sessionFactory));
            this._dbName = dbName;
            this.sessionFactory = sessionFactory;
        }

        /// <summary>
        /// return session is exists
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Exists(IContext context)
            => GetCurrent() != null;

        /// <summary>
        /// A live context's raw SessionLazyValue is returned without the dispose proxy; only a
        /// newly created value comes back wrapped.
        /// </summary>
        public override bool TryGetOrCreate(IContext context, out ILazyValue<ISession> value)
        {
            var current = GetCurrent();
            if (current != null && !current.isDisposed)
            {
                value = current.value;
                return TryGetOrCreateResult.Exists;
            }
            value = CreateInternal(context);
            return TryGetOrCreateResult.Created;
        }

        public override ILazyValue<ISession> Create(IContext context)
        {
            // Any context in the slot, disposed or not, makes Create throw, so each Create must be
            // paired with a dispose of the returned value before the next one.
            if (GetCurrent() != null)
                throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local session state error, threadLocal should dispose before call Create");
            return CreateInternal(context);
        }



        /// <summary>
        /// The new context replaces the thread's slot before the proxy is built, so CurrentSession
        /// works as soon as this returns.
        /// </summary>
        private ILazyValue<ISession> CreateInternal(IContext context)
        {
            var newValue = new SessionLazyValue(this.sessionFactory, context);
            var current = new LocalContext { isDisposed = false, value = newValue };
            s_Current = current;
            
            return Proxy(newValue, current);
        }

        /// <summary>
        /// The callback captures this call's LocalContext, so disposing can check that the thread's
        /// slot still holds the context this value was created with.
        /// </summary>
        private LazyValueDisposeProxy<ISession> Proxy(SessionLazyValue newValue, LocalContext current)
        {

            return new LazyValueDisposeProxy<ISession>(newValue, (disposingValue) =>
            {
                
                
                if (disposeCheckContextState)
                {
                    // Current() throws when the slot is empty, so a second dispose, or a dispose
                    // on another thread, fails with ContextSessionException.
                    var existing = Current();
                    // A different context in the slot means the scope was replaced after this
                    // value was created.
                    if (!ReferenceEquals(existing, current))
                        throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local state error, Current Context not ReferenceEquals Context reference in Create");
                    if (!ReferenceEquals(disposingValue, existing.value))
                    {
                        if(existing.isDisposed)
                            throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local state error, current session not ReferenceEquals disposing session and current session has disposed");
                        // Disposes the slot's session and clears the slot before throwing, so the
                        // thread does not keep a mismatched session.
                        Dispose(existing);
                        throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local state error, current session not ReferenceEquals disposing session");
                    }
                  
                }
                // Disposes the session, marks the context disposed and clears the thread's slot.
                Dispose(current);
            });
        }
        public ISession CurrentSession()
        {
            // Throws if the thread has no context; the session comes from that context's lazy
            // value.
            var current = Current();
            return current.value.GetValue();

        }

        #region IDispose

        /// <summary>
        /// Disposes the calling thread's session context, not the session factory, and throws if
        /// the thread has none.
        /// </summary>
        public void Dispose()
        {

            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        private bool disposeCheckContextState = true;
        private string _dbName;
        private ISessionFactory sessionFactory;

        /// <summary>
        /// The disposing flag does not change what happens; the current thread's context is always
        /// disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {

            var current= Current()!;
            Dispose(current);



        }

        private SessionLazyValue Dispose(LocalContext current)
        {
            
            // Rejects a missing or already disposed context before anything is released.
            var  disposingValue = CheckDisposed(current);

            try
            {
                disposingValue.Dispose();
            }
            finally
            {
                // The finally block marks the context disposed and empties the slot even when
                // disposing the session throws, so a new Create can follow.
                current.isDisposed= true;
                s_Current = null;
            }

            return disposingValue;

        }

        /// <summary>
        /// Null gives ContextSessionException, and a context that was already disposed gives
        /// ObjectDisposedException.
        /// </summary>
        static SessionLazyValue CheckDisposed(LocalContext? current)
        {
            if (current == null)
            {
                throw new ContextSessionException("ThreadStaticSessionLazyFactory thread local session not initialized, you should call Create(IContext) first.");
            }
            if (current.isDisposed)
                throw new ObjectDisposedException("ThreadStaticSessionLazyFactory thread local session has already disposed yet");
            return current.value;
        }
        /// <summary>
        /// thread context
        /// </summary>
        private class LocalContext
        {
            /// <summary>
            /// Lazy session owned by this thread's scope.
            /// </summary>
            public SessionLazyValue value;
            /// <summary>
            /// Set once the session is disposed; TryGetOrCreate treats a disposed context like an
            /// empty slot.
            /// </summary>
            public bool isDisposed;
        }

        #endregion


    }
}
