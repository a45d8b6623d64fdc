/*
 * Adapts an NHibernate stateless session to the IMixedSession interface, so code written against
 * the full session API can run over a session that has no first-level cache. Most members forward
 * to the wrapped session. Save maps to insert, and save-or-update picks insert or update from the
 * entity's current identifier, which is read and written through the entity persister found via
 * the session implementor. Members that depend on tracked state (Load, Merge, Persist, Lock,
 * filters, read-only flags) throw, while Flush, Evict and Clear do nothing.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

using NHibernate;
using NHibernate.Engine;
using NHibernate.Event;
using NHibernate.Linq;
using NHibernate.Persister.Entity;
using NHibernate.Type;
using NHibernate.Util;
using System.Linq.Expressions;
using System.Transactions;
using NHibernate.SqlCommand;
using NHibernate.Exceptions;
using System.Linq;
using System.Data;
using NHibernate.Stat;
using NHibernate.Engine.Query.Sql;
using NHibernate.Connection;
using NHibernate.Criterion;
using NHibernate.Dialect;
using NHibernate.Loader.Entity;
using NHibernate.Loader.Criteria;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Rhythm.Data
{
    public class StatelessSessionProxy :
        IMixedSession
    {
        /// <summary>
        /// The wrapped stateless session; every forwarded call and identifier lookup goes through
        /// it, and Dispose and the public Close act on it directly.
        /// </summary>
        private NHibernate.IStatelessSession _target;
        public StatelessSessionProxy(NHibernate.IStatelessSession session)
        {
            _target = session;
        }
        /// <summary>
        /// Disposes the wrapped session; the proxy holds no other resources of its own.
        /// </summary>
        public void Dispose()
        {
            _target.Dispose();
        }

        public Task<object> InsertAsync(object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.InsertAsync(entity,cancellationToken);
        }

        public Task<object> InsertAsync(string entityName, object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.InsertAsync(entityName, entity, cancellationToken);
        }

        /// <summary>
        /// A stateless session executes each insert, update and delete when it is called, so
        /// nothing is pending and this completes at once.
        /// </summary>
        public Task FlushAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }



        /// <summary>
        /// Always reports false, whereas the synchronous IsDirty throws NotSupportedException.
        /// </summary>
        public Task<bool> IsDirtyAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Nothing is tracked, so there is nothing to evict and the call has no effect.
        /// </summary>
        public Task EvictAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The async Load and Replicate overloads throw UnsupportedContentTypeException from the
        /// MVC model-binding namespace, not the NotSupportedException used by their synchronous
        /// counterparts, so a handler that catches only NotSupportedException will not catch these.
        /// </summary>
        public Task<object> LoadAsync(Type theType, object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task<object> LoadAsync(string entityName, object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");

        }

        public Task<object> LoadAsync(Type theType, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task<T> LoadAsync<T>(object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");

        }

        public Task<T> LoadAsync<T>(object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task<object> LoadAsync(string entityName, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task LoadAsync(object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task ReplicateAsync(object obj, ReplicationMode replicationMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        public Task ReplicateAsync(string entityName, object obj, ReplicationMode replicationMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new UnsupportedContentTypeException("Not support in IStatelessSession");
        }

        /// <summary>
        /// Save maps to insert; the result is the identifier returned by the insert.
        /// </summary>
        public Task<object> SaveAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.InsertAsync(obj, cancellationToken);
        }

        /// <summary>
        /// Writes id onto the entity through its persister first, so the insert sees it; the
        /// persister is looked up by the object's CLR full type name.
        /// </summary>
        public Task SaveAsync(object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            SetIdentifier(obj, id);
            return (Task<object>)_target.InsertAsync(obj, cancellationToken);
        }

        public Task<object> SaveAsync(string entityName, object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.InsertAsync(entityName, obj, cancellationToken);
        }

        public Task SaveAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            SetIdentifier(obj, id);
            return (Task<object>)_target.InsertAsync(entityName, obj, cancellationToken);
        }

        /// <summary>
        /// Uses the object's CLR full type name as the entity name, and the persister lookup behind
        /// the identifier check depends on it.
        /// </summary>
        public Task SaveOrUpdateAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SaveOrUpdateAsync(obj.GetType().FullName, obj, cancellationToken);
        }

        /// <summary>
        /// Chooses the operation from the entity's current identifier: null or a primitive zero
        /// means insert, and anything else means update. For example, a primitive id of 0 inserts
        /// and 7 updates, while a string id "0" is not a value type and so updates.
        /// </summary>
        public Task SaveOrUpdateAsync(string entityName, object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            var id = GetIdentifier(entityName, obj);
            var type = id?.GetType();

            if (id == null || IsIdNullOrEmpty(type, id))
            {
                return (Task<object>)_target.InsertAsync(entityName, obj, cancellationToken);
            }
            else
            {
                return _target.UpdateAsync(entityName, obj, cancellationToken);
            }
        }

        /// <summary>
        /// The id argument is used only on the insert path, where it replaces an empty identifier;
        /// on the update path it is ignored and the entity's own identifier picks the row. id must
        /// not be null, since Equals is called on it.
        /// </summary>
        public Task SaveOrUpdateAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            var entityId = GetIdentifier(entityName, obj);
            var type = entityId?.GetType();

            if (entityId == null || IsIdNullOrEmpty(type, entityId))
            {
                if (!id.Equals(entityId))
                {
                    SetIdentifier(obj, id);
                }

                return (Task<object>)_target.InsertAsync(entityName, obj, cancellationToken);
            }
            else
            {
                return _target.UpdateAsync(entityName, obj, cancellationToken);
            }
        }

        public Task UpdateAsync(object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.UpdateAsync(entity, cancellationToken);
        }

        /// <summary>
        /// The id argument is not passed on; the update uses the identifier already on the entity.
        /// The same holds for every other Update overload that takes an id.
        /// </summary>
        public Task UpdateAsync(object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.UpdateAsync(obj, cancellationToken);
        }

        public Task UpdateAsync(string entityName, object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.UpdateAsync(entityName, entity, cancellationToken);
        }

        public Task UpdateAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.UpdateAsync(entityName, obj, cancellationToken);
        }

        /// <summary>
        /// Merge and Persist rely on a persistence context, which a stateless session does not
        /// have, so every overload throws.
        /// </summary>
        public Task<object> MergeAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<object> MergeAsync(string entityName, object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<T> MergeAsync<T>(T entity, CancellationToken cancellationToken = default(CancellationToken)) where T : class
        {
            throw new NotSupportedException();
        }

        public Task<T> MergeAsync<T>(string entityName, T entity, CancellationToken cancellationToken = default(CancellationToken)) where T : class
        {
            throw new NotSupportedException();
        }

        public Task PersistAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task PersistAsync(string entityName, object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task DeleteAsync(object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.DeleteAsync(entity, cancellationToken);
        }

        public Task DeleteAsync(string entityName, object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.DeleteAsync(entityName, entity, cancellationToken);
        }

        /// <summary>
        /// Runs the given HQL as a bulk statement and returns the affected row count; the text is
        /// executed as given, so it need not be a delete.
        /// </summary>
        public Task<int> DeleteAsync(string query, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.CreateQuery(query).ExecuteUpdateAsync(cancellationToken);
        }

        /// <summary>
        /// The single value is bound to positional parameter 0 with the given type.
        /// </summary>
        public Task<int> DeleteAsync(string query, object value, IType type, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.CreateQuery(query).SetParameter(0, value, type).ExecuteUpdateAsync(cancellationToken);

        }

        public Task<int> DeleteAsync(string query, object[] values, IType[] types, CancellationToken cancellationToken = default(CancellationToken))
        {
            return CreateQuery(query, values, types).ExecuteUpdateAsync(cancellationToken);
        }

        /// <summary>
        /// Binds values[i] with types[i] to positional parameter i. types needs at least as many
        /// entries as values, and an empty values array binds nothing.
        /// </summary>
        private IQuery CreateQuery(string query,object[] values, IType[] types)
        {
            var q = _target.CreateQuery(query);
            for (int i = 0; i < values.Length; i++)
            {
                q.SetParameter(i, values[i], types[i]);
            }
            return q;
        }

        public Task LockAsync(object obj, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task LockAsync(string entityName, object obj, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The entity is looked up by the CLR type's full name rather than by the type itself, as
        /// in the other Type-based Get overloads.
        /// </summary>
        public Task<object> GetAsync(Type clazz, object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync(clazz.FullName, id, lockMode, cancellationToken);
        }

        public Task<object> GetAsync(string entityName, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync(entityName, id, cancellationToken);
        }

        public Task<T> GetAsync<T>(object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync<T>(id, cancellationToken);
        }

        public Task<object> GetAsync(string entityName, object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync(entityName, id, lockMode, cancellationToken);
        }

        public Task<T> GetAsync<T>(object id, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync<T>(id, lockMode, cancellationToken);
        }

        /// <summary>
        /// Reports the CLR full type name without consulting the session or its mappings.
        /// </summary>
        public Task<string> GetEntityNameAsync(object obj, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.FromResult(obj.GetType().FullName);
        }

        public ISharedSessionBuilder SessionWithOptions()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Synchronous counterpart of FlushAsync; it has no effect because writes are already
        /// executed.
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Closes the wrapped session's connection and returns it. The session itself is not
        /// closed, and Reconnect reopens this same connection.
        /// </summary>
        public DbConnection Disconnect()
        {
            _target.Connection.Close();
            return _target.Connection;
        }

        public void Reconnect()
        {
            _target.Connection.Open();
        }

        /// <summary>
        /// Only the existing connection can be reopened; a replacement connection is refused.
        /// </summary>
        public void Reconnect(DbConnection connection)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The ISession Close closes only the connection and leaves the wrapped session unclosed,
        /// unlike the public Close, which closes the session.
        /// </summary>
        DbConnection ISession.Close()
        {
            _target.Connection.Close();
            return _target.Connection;
        }

        public void CancelQuery()
        {
            throw new NotSupportedException();
        }

        public bool IsDirty()
        {
            throw new NotSupportedException();
        }

        public bool IsReadOnly(object entityOrProxy)
        {
            throw new NotSupportedException();
        }

        public void SetReadOnly(object entityOrProxy, bool readOnly)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the identifier through the persister chosen by the object's CLR full type name.
        /// </summary>
        public object GetIdentifier(object obj)
        {
            return GetIdentifier(null, obj, _target.GetSessionImplementation());
        }

        public bool Contains(object obj)
        {
            throw new NotSupportedException();
        }

        public void Evict(object obj)
        {
        }

        /// <summary>
        /// IStatelessSession offers no Load, so each synchronous Load overload throws
        /// NotSupportedException.
        /// </summary>
        public object Load(Type theType, object id, LockMode lockMode)
        {
            throw new NotSupportedException();
        }

        public object Load(string entityName, object id, LockMode lockMode)
        {
            throw new NotSupportedException();
        }

        public object Load(Type theType, object id)
        {
            throw new NotSupportedException();
        }

        public T Load<T>(object id, LockMode lockMode)
        {
            throw new NotSupportedException();
        }

        public T Load<T>(object id)
        {
            throw new NotSupportedException();
        }

        public object Load(string entityName, object id)
        {
            throw new NotSupportedException();
        }

        public void Load(object obj, object id)
        {
            throw new NotSupportedException();
        }

        public void Replicate(object obj, ReplicationMode replicationMode)
        {
            throw new NotSupportedException();
        }

        public void Replicate(string entityName, object obj, ReplicationMode replicationMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The synchronous save also maps to insert and returns the identifier from the insert.
        /// </summary>
        public object Save(object obj)
        {
            return _target.Insert(obj);
        }

        public void Save(object obj, object id)
        {
            this.SetIdentifier(obj, id);
            _target.Insert(obj);
        }

        public object Save(string entityName, object obj)
        {
            return _target.Insert(entityName, obj);
        }

        public void Save(string entityName, object obj, object id)
        {
            SetIdentifier(obj, id);
            _target.Insert(entityName, obj);
        }

        /// <summary>
        /// Delegates with the CLR full type name as the entity name.
        /// </summary>
        public void SaveOrUpdate(object obj)
        {
            SaveOrUpdate(obj.GetType().FullName, obj);
        }

        public void SaveOrUpdate(string entityName, object obj)
        {
            var id = GetIdentifier(entityName, obj);
            var type = id?.GetType();

            // Applies the same rule as IsIdNullOrEmpty inline. The short-circuit on id == null
            // keeps type from being dereferenced when there is no identifier.
            if (id == null
                || (type.IsValueType && type.IsPrimitive() && id.ToString() == "0"))
            {
                _target.Insert(entityName, obj);
            }
            else
            {
                _target.Update(entityName, obj);
            }
        }

        public void SaveOrUpdate(string entityName, object obj, object id)
        {
            var entityId = GetIdentifier(entityName, obj);
            var type = entityId?.GetType();

            if (entityId == null || IsIdNullOrEmpty(type, entityId))
            {
                if (!id.Equals(entityId))
                {
                    SetIdentifier(obj, id);
                }

                _target.Insert(entityName, obj);
            }
            else
            {
                _target.Update(entityName, obj);
            }
        }

        /// <summary>
        /// Treats an id as unset only when it is a value type accepted by IsPrimitive and its text
        /// is "0". Null is handled by each caller before this runs, because idType would be null.
        /// </summary>
        private static bool IsIdNullOrEmpty(Type idType, object identifier)
        {
            return idType.IsValueType && idType.IsPrimitive() && identifier.ToString() == "0";
        }

        public Task RefreshAsync(object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.RefreshAsync(entity,cancellationToken);
        }

        public Task RefreshAsync(string entityName, object entity, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.RefreshAsync(entityName, entity, cancellationToken);
        }

        public Task RefreshAsync(object entity, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.RefreshAsync(entity,lockMode, cancellationToken);
        }

        public Task<IQuery> CreateFilterAsync(object collection, string queryString, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<object> GetAsync(Type clazz, object id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.GetAsync(clazz.FullName, id, cancellationToken);
        }

        public Task RefreshAsync(string entityName, object entity, LockMode lockMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _target.RefreshAsync(entityName, entity, lockMode, cancellationToken);
        }

        /// <summary>
        /// Passes the batch size to the wrapped session but returns null rather than a session, so
        /// callers using the ISession result cannot chain on it.
        /// </summary>
        ISession ISession.SetBatchSize(int batchSize)
        {
            _target.SetBatchSize(batchSize);
            return null;
        }


        public ISessionImplementor GetSessionImplementation()
        {
            return _target.GetSessionImplementation();
        }

        public IMultiCriteria CreateMultiCriteria()
        {
            throw new NotSupportedException();
        }

        public ISession GetSession(EntityMode entityMode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Closes the wrapped session itself, unlike the explicit ISession.Close, which closes only
        /// the connection.
        /// </summary>
        public void Close()
        {
            _target.Close();
        }

        public object Insert(object entity)
        {
            return _target.Insert(entity);
        }

        public object Insert(string entityName, object entity)
        {
            return _target.Insert(entityName, entity);
        }

        public void Update(object entity)
        {
            _target.Update(entity);
        }

        public void Update(object obj, object id)
        {
            _target.Update(obj);
        }

        public void Update(string entityName, object entity)
        {
            _target.Update(entityName, entity);
        }

        public void Update(string entityName, object obj, object id)
        {
            _target.Update(entityName, obj);
        }

        public object Merge(object obj)
        {
            throw new NotSupportedException();
        }

        public object Merge(string entityName, object obj)
        {
            throw new NotSupportedException();
        }

        public T Merge<T>(T entity) where T : class
        {
            throw new NotSupportedException();
        }

        public T Merge<T>(string entityName, T entity) where T : class
        {
            throw new NotSupportedException();
        }

        public void Persist(object obj)
        {
            throw new NotSupportedException();
        }

        public void Persist(string entityName, object obj)
        {
            throw new NotSupportedException();
        }

        public void Delete(object entity)
        {
            _target.Delete(entity);
        }

        public void Delete(string entityName, object entity)
        {
            _target.Delete(entityName, entity);
        }

        public int Delete(string query)
        {
            return _target.CreateQuery(query).ExecuteUpdate();

        }

        public int Delete(string query, object value, IType type)
        {
            return _target.CreateQuery(query).SetParameter(0, value, type).ExecuteUpdate();

        }

        public int Delete(string query, object[] values, IType[] types)
        {
            return CreateQuery(query, values, types).ExecuteUpdate();
        }

        /// <summary>
        /// Locking a tracked instance has no stateless equivalent, so both Lock overloads throw.
        /// </summary>
        public void Lock(object obj, LockMode lockMode)
        {
            throw new NotSupportedException();
        }

        public void Lock(string entityName, object obj, LockMode lockMode)
        {
            throw new NotSupportedException();
        }

        public object Get(Type clazz, object id, LockMode lockMode)
        {
            return _target.Get(clazz.FullName, id, lockMode);
        }

        public object Get(string entityName, object id)
        {
            return _target.Get(entityName, id);

        }

        public T Get<T>(object id)
        {
            return _target.Get<T>(id);

        }

        public object Get(string entityName, object id, LockMode lockMode)
        {
            return _target.Get(entityName, id, lockMode);

        }

        public T Get<T>(object id, LockMode lockMode)
        {
            return _target.Get<T>(id, lockMode);
        }

        public string GetEntityName(object obj)
        {
            return obj.GetType().FullName;
        }

        /// <summary>
        /// Session filters are not available; enabling, reading or disabling one throws.
        /// </summary>
        public IFilter EnableFilter(string filterName)
        {
            throw new NotSupportedException();
        }

        public IFilter GetEnabledFilter(string filterName)
        {
            throw new NotSupportedException();
        }

        public void DisableFilter(string filterName)
        {
            throw new NotSupportedException();
        }

        public IMultiQuery CreateMultiQuery()
        {
            throw new NotSupportedException();
        }

        public void Refresh(object entity)
        {
            _target.Refresh(entity);
        }

        public void Refresh(string entityName, object entity)
        {
            _target.Refresh(entityName, entity);
        }

        public void Refresh(object entity, LockMode lockMode)
        {
            _target.Refresh(entity, lockMode);
        }

        /// <summary>
        /// Always LockMode.None, since a stateless session keeps no lock state for entities.
        /// </summary>
        public LockMode GetCurrentLockMode(object obj)
        {
            return LockMode.None;
        }

        public void Refresh(string entityName, object entity, LockMode lockMode)
        {
            _target.Refresh(entityName, entity, lockMode);
        }

        /// <summary>
        /// The entity name is not used; the query is built from T and the alias alone.
        /// </summary>
        public IQueryOver<T, T> QueryOver<T>(string entityName, Expression<Func<T>> alias) where T : class
        {
            return _target.QueryOver<T>(alias);
        }

        public IQuery CreateQuery(string queryString)
        {
            return _target.CreateQuery(queryString);
        }

        public IQuery CreateFilter(object collection, string queryString)
        {
            throw new NotSupportedException();
        }

        public IQuery GetNamedQuery(string queryName)
        {
            return _target.GetNamedQuery(queryName);
        }

        public ICriteria CreateCriteria<T>() where T : class
        {
            return _target.CreateCriteria<T>();
        }

        public ICriteria CreateCriteria<T>(string alias) where T : class
        {
            return _target.CreateCriteria<T>(alias);
        }

        public ICriteria CreateCriteria(System.Type entityType)
        {
            return _target.CreateCriteria(entityType);
        }

        public ICriteria CreateCriteria(System.Type entityType, string alias)
        {
            return _target.CreateCriteria(entityType, alias);
        }

        public ICriteria CreateCriteria(string entityName)
        {
            return _target.CreateCriteria(entityName);
        }

        public ICriteria CreateCriteria(string entityName, string alias)
        {
            return _target.CreateCriteria(entityName, alias);
        }

        public IQueryOver<T, T> QueryOver<T>() where T : class
        {
            return _target.QueryOver<T>();
        }

        public IQueryOver<T, T> QueryOver<T>(Expression<Func<T>> alias) where T : class
        {
            return _target.QueryOver<T>(alias);
        }

        /// <summary>
        /// The entity name is ignored here too; the query targets T.
        /// </summary>
        public IQueryOver<T, T> QueryOver<T>(string entityName) where T : class
        {
            return _target.QueryOver<T>();
        }

        public ISQLQuery CreateSQLQuery(string queryString)
        {
            return _target.CreateSQLQuery(queryString);
        }

        /// <summary>
        /// There is no first-level cache to clear, so this does nothing.
        /// </summary>
        public void Clear()
        {
        }

        public object Get(Type clazz, object id)
        {
            return _target.Get(clazz.FullName, id);
        }

        public ITransaction BeginTransaction()
        {
            return _target.BeginTransaction();
        }

        public ITransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
        {
            return _target.BeginTransaction(isolationLevel);    
        }

        public void JoinTransaction()
        {
            _target.JoinTransaction();
        }

        /// <summary>
        /// The IStatelessSession overload returns whatever the wrapped session returns, not this
        /// proxy.
        /// </summary>
        public IStatelessSession SetBatchSize(int batchSize)
        {
            return _target.SetBatchSize(batchSize);

        }

        public IQueryable<T> Query<T>()
        {
            return _target.Query<T>();
        }

        public IQueryable<T> Query<T>(string entityName)
        {
            return _target.Query<T>(entityName);
        }


        /// <summary>
        /// FlushMode, CacheMode and DefaultReadOnly report fixed values, and assigning any of them
        /// throws NotSupportedException.
        /// </summary>
        public FlushMode FlushMode
        {
            get
            {
                return FlushMode.Auto;
            }
            set 
            {
                throw new NotSupportedException();
            }
        }

        public CacheMode CacheMode
        {
            get
            {
                return CacheMode.Ignore;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Taken from the session implementor's Factory property, because the wrapped session is
        /// reached only through its implementor here.
        /// </summary>
        public ISessionFactory SessionFactory
        {
            get
            {
                return _target.GetSessionImplementation().Factory;
            }
        }

        public DbConnection Connection
        {
            get
            {
                return _target.Connection;
            }
        }

        public ITransaction Transaction
        {
            get
            {
                return _target.Transaction;
            }
        }

        public ISessionStatistics Statistics
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool IsOpen
        {
            get
            {
                return _target.IsOpen;
            }
        }

        public bool IsConnected
        {
            get
            {
                return _target.IsConnected;
            }
        }

        public bool DefaultReadOnly
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Passes a null entity name, so the persister is found by the object's CLR full type name.
        /// </summary>
        private void SetIdentifier(object obj, object id)
        {
            var sessionImplementor = _target.GetSessionImplementation();
            SetIdentifier(null, obj, id, sessionImplementor);
        }


        /// <summary>
        /// Finds the entity persister and has it write id into the entity's identifier property; a
        /// null entityName falls back to the object's type full name.
        /// </summary>
        private static void SetIdentifier(string entityName, object obj, object id, ISessionImplementor sessionImplementor)
        {
            sessionImplementor.GetEntityPersister(entityName ?? obj.GetType().FullName, obj).SetIdentifier(obj, id);
        }

        private object GetIdentifier(string entityName, object obj)
        {
            return GetIdentifier(entityName, obj, _target.GetSessionImplementation());
        }

        /// <summary>
        /// The persister reads the identifier back from the entity; the save-or-update overloads
        /// use this value to choose between insert and update.
        /// </summary>
        private static object GetIdentifier(string entityName, object obj, ISessionImplementor sessionImplementor)
        {
            return sessionImplementor.GetEntityPersister(entityName ?? obj.GetType().FullName, obj).GetIdentifier(obj);
        }
    }
}
