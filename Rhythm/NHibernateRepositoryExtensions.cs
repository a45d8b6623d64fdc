/*
 * Extension methods that start a session lifetime for a repository through
 * ThreadStaticSessionLazyFactory, expose the repository's NHibernate session and session factory,
 * and load an entity while reusing an instance the session already holds. Session, SessionFactory
 * and Get cast the repository to INHibernateRepository<T>, so they throw InvalidCastException for
 * repositories that do not implement it. The lifetime methods return an IDisposable that ends the
 * session scope when disposed; the IfNeeded variant returns a no-op disposable when the context
 * already provides a session.
 */
using System;
using NHibernate;
using NHibernate.Linq;
using Rhythm.Data;

namespace Rhythm
{
    public static class NHibernateRepositoryExtensions
    {

        /// <summary>
        /// WorkContext.Current contains a ISession stored in WorkContext.Current.WorkContext
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [Obsolete("Use RepositoryContextManager instead")]
        public static IDisposable BeginSessionLifecycle(this IRepository repository, IContext context = null)
        {
            // Uses the IoC container carried by the context when there is one; otherwise it falls
            // back to IoC.Default.
            var ioc = context?.GetIgnoreNull<Rhythm.IoC>();
            ioc = ioc ?? IoC.Default;
            var lazyFactory = ioc.Resolve<ThreadStaticSessionLazyFactory>();
            // Create throws ContextSessionException if this thread already has a session context,
            // so calls cannot be nested on one thread; disposing the result clears the thread's
            // session.
            return lazyFactory.Create(context);
        }
        /// <summary>
        /// WorkContext.Current contains a ISession stored in WorkContext.Current.WorkContext
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [Obsolete("Use RepositoryContextManager instead")]
        public static IDisposable BeginSessionLifecycleIfNeeded<T>(this IRepository<T> repository, IContext context = null) where T : class
            => ((INHibernateRepository<T>)repository).BeginSessionLifecycleIfNeeded(context);

        /// <summary>
        /// WorkContext.Current contains a ISession stored in WorkContext.Current.WorkContext
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [Obsolete("Use RepositoryContextManager instead")]
        public static IDisposable BeginSessionLifecycle<T>(this INHibernateRepository<T> repository, IContext context = null) where T : class
        {
            // Same container lookup as the non-generic overload: the context's IoC, otherwise
            // IoC.Default.
            var ioc = context?.GetIgnoreNull<Rhythm.IoC>();
            ioc = ioc ?? IoC.Default;
            var lazyFactory = ioc.Resolve<ThreadStaticSessionLazyFactory>();
            return lazyFactory.Create(context);
        }

        /// <summary>
        /// WorkContext.Current contains a ISession stored in WorkContext.Current.WorkContext
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        [Obsolete("Use RepositoryContextManager instead")]
        public static IDisposable BeginSessionLifecycleIfNeeded<T>(this INHibernateRepository<T> repository, IContext context = null) where T : class
        {
            // Falls back to the ambient WorkContext.Current when no context is passed.
            context = context ?? WorkContext.Current;
            var workContext = context;
            // If the context already supplies an ISession, a no-op disposable is returned, so
            // disposing it leaves that session open.
            if (workContext != null && workContext.ServiceProvider.TryGet<NHibernate.ISession>(out var session))
                return new DisposableProxy(() => { });

            var ioc = IoC.Default;
            // TryGetOrCreate's result is ignored; it reuses the thread's live lazy session if
            // there is one, otherwise it creates and registers a new one, and that value is
            // returned either way.
            ioc.Resolve<ThreadStaticSessionLazyFactory>().TryGetOrCreate(workContext, out var lazyValue);
            return lazyValue;
        }
        /// <summary>
        /// 返回延迟初始化的数据访问层会话 ， Return lazy init NHibernate ISession instance<see cref="ISession"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static ISession Session<T>(this IRepository<T> repository) where T : class
        {
            // A null repository is rejected before the cast, so the caller gets
            // ArgumentNullException instead of NullReferenceException.
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            return ((INHibernateRepository<T>)repository).Session;
        }



        /// <summary>
        /// 返回数据访问层会话工厂
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <returns></returns>
        public static ISessionFactory SessionFactory<T>(this IRepository<T> repository) where T : class
        {
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            // Returns the session factory held by the repository behind INHibernateRepository<T>.
            return ((INHibernateRepository<T>)repository).SessionFactory;
        }
        /// <summary>
        /// 如果会话已包含该对象则直接返回，否则按id加载
        /// </summary>
        /// <typeparam name="T">实体</typeparam>
        /// <returns></returns>
        public static T Get<T>(this IRepository<T> repository, object id, T obj) where T : class
        {
            if (repository == null)
            {
                throw new System.ArgumentNullException(nameof(repository));
            }

            if (id == null)
            {
                throw new System.ArgumentNullException(nameof(id));
            }
            // An object already associated with the session is returned as it is, without a
            // database call.
            if (((INHibernateRepository<T>)repository).Session.Contains(obj))
                return obj;
            try
            {
                // NonUniqueObjectException means the session already holds a different instance
                // with this id; Get(id) then returns that session instance instead of obj.
                return repository.Load(id, obj);
            }
            catch (NHibernate.NonUniqueObjectException)
            {
                return repository.Get(id);
            }
        }



    }
}
