/*
 * Typed repository for entities of T that adds write operations to the query contract it inherits.
 * It covers copying, deleting by entity, collection or predicate, evicting, flushing, loading,
 * refreshing and merging. It also reads and sets identifiers, and saves and updates entities.
 * Task-returning members cover the common fetches, loads, flushes, saves, updates and deletes,
 * plus a predicate list that returns a List<T>.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Rhythm.Linq;
using NHibernate;
using Rhythm.Data;
using System.Threading.Tasks;

namespace Rhythm
{
    public interface IRepository<T> : IRepository, IXQueryProvider<T>
        where T :class
    {

        void Copy(T source, T target);

        void Delete(IEnumerable<T> collection);
        void Delete(T obj);
        int Delete(Expression<Func<T, bool>> predicate);
        void Evict(T obj);
        void Flush();
        T Load(object id);
        T Load(object id, T obj);
        T Refresh(T obj);
        T Merge(T entity);

        object GetIdentifier(T obj);
        void SetIdentifier(T obj, object id);
        void Save(IEnumerable<T> collection);
        object Save(T obj);
        void SaveOrUpdate(T obj);
        void Update(IEnumerable<T> collection);
        void Update(T obj);

        Task<T> GetAsync(Expression<Func<T, bool>> predicate);
        Task<T> GetAsync(object id);
        Task FlushAsync();
        Task<T> LoadAsync(object id);
        Task<T> LoadAsync(object id, T obj);
        Task SaveAsync(IEnumerable<T> collection);
        Task<object> SaveAsync(T obj);
        Task UpdateAsync(IEnumerable<T> collection);
        Task UpdateAsync(T obj);
        Task SaveOrUpdateAsync(T obj);
        Task DeleteAsync(T obj);
        Task DeleteAsync(IEnumerable<T> collection);

        Task<List<T>> ListAsync(Expression<Func<T, bool>> predicate);
    }
}
