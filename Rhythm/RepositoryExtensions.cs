/*
 * Extension helpers for repositories. Attach binds a context's ISession lazy value to a
 * repository's session accessor until the returned disposable is disposed. Get(int) boxes the id
 * and calls the object-id lookup. Several Evict overloads detach each item of a sequence, list or
 * array from the session. The C# compiler picks the Evict overload from the argument's static
 * type; IList input that is really a List<T> is redirected to the List<T> overload.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Linq;
using Rhythm.Data;

namespace Rhythm
{
    /// <summary>
    /// Repository 扩展
    /// </summary>
    public static class RepositoryExtensions
    {
        /// <summary>
        /// WorkContext.Current contains a ISession stored in WorkContext.Current.WorkContext
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IDisposable Attach<T>(this IContext context, T repository)
            where T : IRepository
        {
            
            // Reads the ISession value registered in the context's service provider and puts it on
            // the repository, so the repository uses the context's session.
            var lazyValue = context.ServiceProvider.GetContextValue<ISession>();
            repository.SessionAccessor.Set(lazyValue);
            return new DisposableProxy(() =>
            {
                // Disposing clears the accessor, so the repository no longer refers to the
                // context's session after the scope ends.
                repository.SessionAccessor.Set(null);
            });
        }
        /// <summary>
        /// 按id获取实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T Get<T>(this IRepository<T> repository, int id)
            where T : class
        {
            // The cast requires the repository to implement IXQueryProvider<T>; the id is boxed to
            // call its Get(object).
            return ((IXQueryProvider<T>)repository).Get((object)id);
        }
        /// <summary>
        /// 从会话中移除集合中的实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <param name="collection"></param>
        public static void Evict<T>(this IRepository<T> repository, IEnumerable<T> collection)
            where T : class
        {
            // A null sequence is a no-op.
            if (collection == null)
            {
                return;
            }

            foreach (T item in collection)
            {
                repository.Evict(item);
            }
        }

        /// <summary>
        /// 从会话中移除集合中的实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <param name="collection"></param>
        public static void Evict<T>(this IRepository<T> repository, IList<T> collection)
            where T : class
        {
            // A List<T> is passed to the List<T> overload; the explicit cast makes overload
            // resolution choose it instead of this IList<T> overload again.
            if (collection is List<T>)
            {
                Evict(repository, (List<T>)collection);
                return;
            }

            // Null or empty lists do nothing; other IList implementations, such as arrays passed
            // as IList<T>, are walked by index.
            if (collection == null || collection.Count == 0)
                return;

            for (int i = 0; i < collection.Count; i++)
            {
                repository.Evict(collection[i]);
            }
        }

        /// <summary>
        /// 从会话中移除集合中的实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <param name="collection"></param>
        public static void Evict<T>(this IRepository<T> repository, List<T> collection)
            where T : class
        {
            // Null or empty list is a no-op; items are evicted by index in list order.
            if (collection == null || collection.Count == 0)
                return;

            for (int i = 0; i < collection.Count; i++)
            {
                repository.Evict(collection[i]);
            }
        }


        /// <summary>
        /// 从会话中移除数组中的实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repository"></param>
        /// <param name="collection"></param>
        public static void Evict<T>(this IRepository<T> repository, T[] collection)
            where T : class
        {
            // Null or empty array is a no-op.
            if (collection == null || collection.Length == 0)
                return;

            for (int i = 0; i < collection.Length; i++)
            {
                repository.Evict(collection[i]);
            }
        }

    }


}
