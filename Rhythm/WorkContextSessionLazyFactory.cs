/*
 * Hands out lazy NHibernate session values tied to a context's ServiceProvider instead of to
 * thread state. TryGetOrCreate returns the ISession value the context already holds, or a new
 * SessionLazyValue if it has none. Create always builds a new one. The factory stores nothing
 * itself: a created value is not registered in the context here. CurrentSession is not supported
 * and Dispose does nothing.
 */
#nullable enable
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.SqlCommand;
using Rhythm.Core;
using Rhythm.Core.Hosting;
using Rhythm.Data;

namespace Rhythm
{
    /// <summary>
    /// NHibernate sessionLazyFactory，从上下文的ServiceProvider中获取当前会话，如果不存在，则创建新的会话
    /// </summary>
    [DebuggerDisplay("dbName={_dbName}")]
    public sealed class WorkContextSessionLazyFactory : Rhythm.Core.LazyValueFactoryBase<ISession>, ISessionLazyFactory
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <param name="dbName"></param>
        public WorkContextSessionLazyFactory(NHibernate.ISessionFactory sessionFactory, string dbName)
        {


            // The session factory is required; dbName is used only by DebuggerDisplay.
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
            => context.ServiceProvider.Has<ISession>();

        public override bool TryGetOrCreate(IContext context, out ILazyValue<ISession> value)
        {
            // Existing means the context's service provider already has an ISession value; a
            // non-null one is returned as it is.
            var existsValue = context.ServiceProvider.GetContextValue<ISession>();
            if (existsValue != null)
            {
                value = existsValue;
                return TryGetOrCreateResult.Exists;
            }
            // The new value is returned to the caller but not added to the context, so the next
            // call with the same context creates another one.
            value = CreateInternal(context);
            return TryGetOrCreateResult.Created;
        }

        /// <summary>
        /// Unlike the thread-static factory, it does not check for an existing session and always
        /// creates a new lazy value.
        /// </summary>
        public override ILazyValue<ISession> Create(IContext context)
            => CreateInternal(context);



        private ILazyValue<ISession> CreateInternal(IContext context)
            => new SessionLazyValue(this.sessionFactory, context);
        /// <summary>
        /// There is no ambient current session here; callers must go through a context.
        /// </summary>
        public  ISession CurrentSession()=> throw new NotSupportedException();

   

        #region IDispose

        public void Dispose()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        private bool disposeCheckContextState = true;
        private string _dbName;
        private ISessionFactory sessionFactory;

        /// <summary>
        /// Sessions belong to the lazy values and contexts, so disposing the factory releases
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {



        }


        #endregion


    }



}
