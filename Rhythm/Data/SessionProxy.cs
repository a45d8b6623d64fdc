/*
 * Wraps an NHibernate ISession and forwards each member to it, exposing the session through
 * IMixedSession. The wrapped session is given once at construction and is the proxy's only state,
 * so flushing, transactions, connection handling and the first-level cache all live in that
 * session. Insert and InsertAsync map onto Save. The members reached through IStatelessSession are
 * explicit implementations that adapt the session's own members to that interface's return types.
 * Disposing the proxy disposes the wrapped session, so the proxy owns it from construction onward.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Dialect;
using NHibernate.Transform;
using NHibernate.Type;

namespace Rhythm.Data
{
    public class SessionProxy : IMixedSession
    {
        /// <summary>
        /// This field is never reassigned after the constructor. A null session is not rejected
        /// there; the first forwarded call then fails with a NullReferenceException.
        /// </summary>
        private ISession _target;
        public SessionProxy(ISession session)
        {
            _target = session;
        }
        
        /// <summary>
        /// This also disposes the wrapped session, so a session handed to the constructor must not
        /// be used again once the proxy is disposed.
        /// </summary>
        public void Dispose()
        {
            _target.Dispose();
        }

        /// <summary>
        /// Writes the pending inserts, updates and deletes held by the wrapped session to the
        /// database, without committing the transaction.
        /// </summary>
        public Task FlushAsync(CancellationToken cancellationToken = default)
        {
            return _target.FlushAsync(cancellationToken);
        }

        /// <summary>
        /// Reports whether the wrapped session holds changes that a flush would write.
        /// </summary>
        public Task<bool> IsDirtyAsync(CancellationToken cancellationToken = default)
        {
            return _target.IsDirtyAsync(cancellationToken);
        }

        /// <summary>
        /// Removes the object from the session cache; later changes to it are neither tracked nor
        /// flushed.
        /// </summary>
        public Task EvictAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.EvictAsync(obj, cancellationToken);
        }

        /// <summary>
        /// The Load overloads may return an uninitialised proxy and reach the database only on
        /// first access, failing at that point if no row exists. The Get overloads further down
        /// return null instead.
        /// </summary>
        public Task<object> LoadAsync(Type theType, object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync(theType, id, lockMode, cancellationToken);
        }

        public Task<object> LoadAsync(string entityName, object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync(entityName, id, lockMode, cancellationToken);
        }

        public Task<object> LoadAsync(Type theType, object id, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync(theType, id, cancellationToken);
        }

        /// <summary>
        /// The generic forms return the loaded instance typed as T, so callers need no cast.
        /// </summary>
        public Task<T> LoadAsync<T>(object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync<T>(id, lockMode, cancellationToken);
        }

        public Task<T> LoadAsync<T>(object id, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync<T>(id, cancellationToken);
        }

        public Task<object> LoadAsync(string entityName, object id, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync(entityName, id, cancellationToken);
        }

        /// <summary>
        /// This overload fills the instance passed in with the state of the row whose identifier is
        /// id, rather than returning a new object.
        /// </summary>
        public Task LoadAsync(object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.LoadAsync(obj, id, cancellationToken);
        }

        /// <summary>
        /// Copies a detached object's state into the database; the ReplicationMode decides what
        /// happens when a row with that identifier already exists.
        /// </summary>
        public Task ReplicateAsync(object obj, ReplicationMode replicationMode, CancellationToken cancellationToken = default)
        {
            return _target.ReplicateAsync(obj, replicationMode, cancellationToken);
        }

        public Task ReplicateAsync(string entityName, object obj, ReplicationMode replicationMode, CancellationToken cancellationToken = default)
        {
            return _target.ReplicateAsync(entityName, obj, replicationMode, cancellationToken);
        }

        /// <summary>
        /// Save overloads without id return the identifier that was generated or assigned; the
        /// overloads taking id use that value as the identifier and return nothing.
        /// </summary>
        public Task<object> SaveAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(obj, cancellationToken);
        }

        public Task SaveAsync(object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(obj, id, cancellationToken);
        }

        /// <summary>
        /// The entityName overloads choose the mapping by name, which is needed when one class is
        /// mapped as more than one entity.
        /// </summary>
        public Task<object> SaveAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(entityName, obj, cancellationToken);
        }

        public Task SaveAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(entityName, obj, id, cancellationToken);
        }

        /// <summary>
        /// NHibernate chooses between insert and update from the object's identifier and its mapped
        /// unsaved-value.
        /// </summary>
        public Task SaveOrUpdateAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.SaveOrUpdateAsync(obj, cancellationToken);
        }

        public Task SaveOrUpdateAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.SaveOrUpdateAsync(entityName, obj, cancellationToken);
        }

        public Task SaveOrUpdateAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.SaveOrUpdateAsync(entityName, obj, id, cancellationToken);
        }

        /// <summary>
        /// Insert is another name for Save: the call goes to SaveAsync, so it follows the same save
        /// path and returns the identifier.
        /// </summary>
        public Task<object> InsertAsync(object entity, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(entity, cancellationToken);
        }

        public Task<object> InsertAsync(string entityName, object entity, CancellationToken cancellationToken = default)
        {
            return _target.SaveAsync(entityName, entity, cancellationToken);
        }

        /// <summary>
        /// Reattaches a detached instance to be updated; NHibernate throws if the session already
        /// holds a different instance with the same identifier.
        /// </summary>
        public Task UpdateAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.UpdateAsync(obj, cancellationToken);
        }

        public Task UpdateAsync(object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.UpdateAsync(obj, id, cancellationToken);
        }

        public Task UpdateAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.UpdateAsync(entityName, obj, cancellationToken);
        }

        public Task UpdateAsync(string entityName, object obj, object id, CancellationToken cancellationToken = default)
        {
            return _target.UpdateAsync(entityName, obj, id, cancellationToken);
        }

        /// <summary>
        /// Merge copies the given object's state onto the persistent instance with the same
        /// identifier and returns that instance; the argument stays detached.
        /// </summary>
        public Task<object> MergeAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.MergeAsync(obj, cancellationToken);
        }

        public Task<object> MergeAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.MergeAsync(entityName, obj, cancellationToken);
        }

        /// <summary>
        /// Same as the untyped overloads, but the merged persistent instance comes back typed as T.
        /// </summary>
        public Task<T> MergeAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class
        {
            return _target.MergeAsync<T>(entity, cancellationToken);
        }

        public Task<T> MergeAsync<T>(string entityName, T entity, CancellationToken cancellationToken = default) where T : class
        {
            return _target.MergeAsync<T>(entityName, entity, cancellationToken);
        }

        /// <summary>
        /// Persist makes the instance persistent without returning an identifier.
        /// </summary>
        public Task PersistAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.PersistAsync(obj, cancellationToken);
        }

        public Task PersistAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.PersistAsync(entityName, obj, cancellationToken);
        }

        /// <summary>
        /// Schedules the given instance for deletion; the row is removed when the session flushes.
        /// </summary>
        public Task DeleteAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.DeleteAsync(obj, cancellationToken);
        }

        public Task DeleteAsync(string entityName, object obj, CancellationToken cancellationToken = default)
        {
            return _target.DeleteAsync(entityName, obj, cancellationToken);
        }

        /// <summary>
        /// These overloads take a query string in place of an entity, delete every object that the
        /// query selects and return how many were deleted.
        /// </summary>
        public Task<int> DeleteAsync(string query, CancellationToken cancellationToken = default)
        {
            return _target.DeleteAsync(query, cancellationToken);
        }

        public Task<int> DeleteAsync(string query, object value, IType type, CancellationToken cancellationToken = default)
        {
            return _target.DeleteAsync(query, value, type, cancellationToken);
        }

        /// <summary>
        /// Values and types are matched by position, so both arrays must have the same length.
        /// </summary>
        public Task<int> DeleteAsync(string query, object[] values, IType[] types, CancellationToken cancellationToken = default)
        {
            return _target.DeleteAsync(query, values, types, cancellationToken);
        }

        /// <summary>
        /// Associates the object with the session at the given lock mode.
        /// </summary>
        public Task LockAsync(object obj, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.LockAsync(obj, lockMode, cancellationToken);
        }

        public Task LockAsync(string entityName, object obj, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.LockAsync(entityName, obj, lockMode, cancellationToken);
        }

        /// <summary>
        /// Re-reads the instance's state from the database, overwriting any unflushed changes held
        /// in memory.
        /// </summary>
        public Task RefreshAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.RefreshAsync(obj, cancellationToken);
        }

        public Task RefreshAsync(string entityName, object entity, CancellationToken cancellationToken = default)
        {
            return _target.RefreshAsync(entity, cancellationToken);
        }

        public Task RefreshAsync(object obj, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.RefreshAsync(obj, lockMode, cancellationToken);
        }

        public Task RefreshAsync(string entityName, object entity, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.RefreshAsync(entity, lockMode, cancellationToken);
        }

        /// <summary>
        /// Builds a query over the elements of the given persistent collection, using the filter
        /// string.
        /// </summary>
        public Task<IQuery> CreateFilterAsync(object collection, string queryString, CancellationToken cancellationToken = default)
        {
            return _target.CreateFilterAsync(collection, queryString, cancellationToken);
        }

        /// <summary>
        /// The Get overloads look in the session cache or the database at once and return null when
        /// no row matches.
        /// </summary>
        public Task<object> GetAsync(Type clazz, object id, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync(clazz, id, cancellationToken);
        }

        public Task<object> GetAsync(Type clazz, object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync(clazz, id, lockMode, cancellationToken);
        }

        public Task<object> GetAsync(string entityName, object id, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync(entityName, id, cancellationToken);
        }

        public Task<T> GetAsync<T>(object id, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync<T>(id, cancellationToken);
        }

        public Task<object> GetAsync(string entityName, object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync(entityName, id, cancellationToken);
        }

        public Task<T> GetAsync<T>(object id, LockMode lockMode, CancellationToken cancellationToken = default)
        {
            return _target.GetAsync<T>(id, lockMode, cancellationToken);
        }

        /// <summary>
        /// Returns the mapped entity name for the object, whether it is an entity or a proxy.
        /// </summary>
        public Task<string> GetEntityNameAsync(object obj, CancellationToken cancellationToken = default)
        {
            return _target.GetEntityNameAsync(obj, cancellationToken);
        }

        /// <summary>
        /// The returned builder opens a new session that can share this session's connection or
        /// transaction; that session is not wrapped by this proxy.
        /// </summary>
        public   ISharedSessionBuilder SessionWithOptions()
        {
            return _target.SessionWithOptions();
        }

        /// <summary>
        /// Synchronous counterpart of FlushAsync; it also does not commit.
        /// </summary>
        public void Flush()
        {
            _target.Flush();
        }

        /// <summary>
        /// Disconnect hands back the ADO.NET connection and leaves the session open. Reconnect
        /// re-attaches either a connection obtained by NHibernate or the one passed in.
        /// </summary>
        public   DbConnection Disconnect()
        {
            return _target.Disconnect();
        }

        public void Reconnect()
        {
            _target.Reconnect();
        }

        public void Reconnect(DbConnection connection)
        {
            _target.Reconnect(connection);
        }

        /// <summary>
        /// Closes the wrapped session and returns the connection only when the caller supplied it;
        /// a connection obtained by NHibernate is released and not returned.
        /// </summary>
        public   DbConnection Close()
        {
            return _target.Close();
        }

        /// <summary>
        /// Like InsertAsync, this goes to Save and returns the identifier.
        /// </summary>
        public   object Insert(object entity)
        {
            return _target.Save(entity);
        }

        public object Insert(string entityName, object entity)
        {
            return _target.Save(entityName, entity);
        }

        /// <summary>
        /// Cancels the query currently running in the wrapped session, typically from another
        /// thread.
        /// </summary>
        public   void CancelQuery()
        {
            _target.CancelQuery();
        }

        public bool IsDirty()
        {
            return _target.IsDirty();
        }

        public bool IsReadOnly(object entityOrProxy)
        {
            return _target.IsReadOnly(entityOrProxy);
        }

        /// <summary>
        /// Entities marked read-only are not checked for changes and are not updated on flush.
        /// </summary>
        public   void SetReadOnly(object entityOrProxy, bool readOnly)
        {
            _target.SetReadOnly(entityOrProxy, readOnly);
        }

        /// <summary>
        /// Throws if the object is not associated with the wrapped session.
        /// </summary>
        public   object GetIdentifier(object obj)
        {
            return _target.GetIdentifier(obj);
        }

        public bool Contains(object obj)
        {
            return _target.Contains(obj);
        }

        public void Evict(object obj)
        {
            _target.Evict(obj);
        }

        public   object Load(Type theType, object id, LockMode lockMode)
        {
            return _target.Load(theType, id, lockMode);
        }

        public object Load(string entityName, object id, LockMode lockMode)
        {
            return _target.Load(entityName, id, lockMode);
        }

        public   object Load(Type theType, object id)
        {
            return _target.Load(theType, id);
        }

        public   T Load<T>(object id, LockMode lockMode)
        {
            return _target.Load<T>(id, lockMode);
        }

        public   T Load<T>(object id)
        {
            return _target.Load<T>(id);
        }

        public object Load(string entityName, object id)
        {
            return _target.Load(entityName, id);
        }

        public void Load(object obj, object id)
        {
            _target.Load(obj, id);
        }

        /// <summary>
        /// Synchronous forms of the replicate, save, update, merge, persist, delete and lock calls
        /// above follow; each forwards in the same way.
        /// </summary>
        public void Replicate(object obj, ReplicationMode replicationMode)
        {
            _target.Replicate(obj, replicationMode);
        }

        public   void Replicate(string entityName, object obj, ReplicationMode replicationMode)
        {
            _target.Replicate(entityName, obj, replicationMode);
        }

        public   object Save(object obj)
        {
            return _target.Save(obj);
        }

        public   void Save(object obj, object id)
        {
            _target.Save(obj, id);
        }

        public object Save(string entityName, object obj)
        {
            return _target.Save(entityName, obj);
        }

        public void Save(string entityName, object obj, object id)
        {
            _target.Save(entityName, obj, id);
        }

        public void SaveOrUpdate(object obj)
        {
            _target.SaveOrUpdate(obj);
        }

        public void SaveOrUpdate(string entityName, object obj)
        {
            _target.SaveOrUpdate(entityName, obj);
        }

        public void SaveOrUpdate(string entityName, object obj, object id)
        {
            _target.SaveOrUpdate(entityName, obj, id);
        }

        public   void Update(object obj)
        {
            _target.Update(obj);
        }

        public   void Update(object obj, object id)
        {
            _target.Update(obj, id);
        }

        public   void Update(string entityName, object obj)
        {
            _target.Update(entityName, obj);
        }

        public   void Update(string entityName, object obj, object id)
        {
            _target.Update(entityName, obj, id);
        }

        public   object Merge(object obj)
        {
            return _target.Merge(obj);
        }

        public   object Merge(string entityName, object obj)
        {
            return _target.Merge(entityName, obj);
        }

        public   T Merge<T>(T entity) where T : class
        {
            return _target.Merge<T>(entity);
        }

        public   T Merge<T>(string entityName, T entity) where T : class
        {
            return _target.Merge<T>(entityName, entity);
        }

        public   void Persist(object obj)
        {
            _target.Persist(obj);
        }

        public   void Persist(string entityName, object obj)
        {
            _target.Persist(entityName, obj);
        }

        public   void Delete(object obj)
        {
            _target.Delete(obj);
        }

        public   void Delete(string entityName, object obj)
        {
            _target.Delete(entityName, obj);
        }

        /// <summary>
        /// Returns the number of objects that the query deleted.
        /// </summary>
        public   int Delete(string query)
        {
            return _target.Delete(query);
        }

        public int Delete(string query, object value, IType type)
        {
            return _target.Delete(query, value, type);
        }

        public int Delete(string query, object[] values, IType[] types)
        {
            return _target.Delete(query, values, types);
        }

        public   void Lock(object obj, LockMode lockMode)
        {
            _target.Lock(obj, lockMode);
        }

        public void Lock(string entityName, object obj, LockMode lockMode)
        {
            _target.Lock(entityName, obj, lockMode);
        }

        public void Refresh(object obj)
        {
            _target.Refresh(obj);
        }

        public   void Refresh(string entityName, object entity)
        {
            _target.Refresh(entity);
        }

        public   void Refresh(object obj, LockMode lockMode)
        {
            _target.Refresh(obj, lockMode);
        }

        public   void Refresh(string entityName, object entity, LockMode lockMode)
        {
            _target.Refresh(entity, lockMode);
        }

        /// <summary>
        /// Reports the lock that the session currently holds for the object.
        /// </summary>
        public   LockMode GetCurrentLockMode(object obj)
        {
            return _target.GetCurrentLockMode(obj);
        }

        /// <summary>
        /// Starts a transaction on the wrapped session; the isolation overload below passes the
        /// level to the ADO.NET transaction.
        /// </summary>
        public ITransaction BeginTransaction()
        {
            return _target.BeginTransaction();
        }

        public   ITransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return _target.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Enlists the wrapped session in the ambient System.Transactions transaction, if one
        /// exists.
        /// </summary>
        public   void JoinTransaction()
        {
            _target.JoinTransaction();
        }

        /// <summary>
        /// Explicit implementation for the stateless-session interface. The batch size is applied
        /// to the wrapped session and the proxy itself is returned, so callers going through
        /// IStatelessSession can chain on the result.
        /// </summary>
        IStatelessSession IStatelessSession.SetBatchSize(int batchSize)
        {
            _target.SetBatchSize(batchSize);
            return this;
        }

        /// <summary>
        /// Criteria, QueryOver, HQL and SQL queries created here belong to the wrapped session and
        /// run in it, not through the proxy.
        /// </summary>
        public   ICriteria CreateCriteria<T>() where T : class
        {
            return _target.CreateCriteria<T>();
        }

        public   ICriteria CreateCriteria<T>(string alias) where T : class
        {
            return _target.CreateCriteria<T>(alias);
        }

        public   ICriteria CreateCriteria(Type persistentClass)
        {
            return _target.CreateCriteria(persistentClass);
        }

        public   ICriteria CreateCriteria(Type persistentClass, string alias)
        {
            return _target.CreateCriteria(persistentClass, alias);
        }

        public   ICriteria CreateCriteria(string entityName)
        {
            return _target.CreateCriteria(entityName);
        }

        public   ICriteria CreateCriteria(string entityName, string alias)
        {
            return _target.CreateCriteria(entityName, alias);
        }

        public   IQueryOver<T, T> QueryOver<T>() where T : class
        {
            return _target.QueryOver<T>();
        }

        /// <summary>
        /// The alias expression names the root entity so that later restrictions and projections
        /// can refer to it.
        /// </summary>
        public   IQueryOver<T, T> QueryOver<T>(Expression<Func<T>> alias) where T : class
        {
            return _target.QueryOver(alias);
        }

        public   IQueryOver<T, T> QueryOver<T>(string entityName) where T : class
        {
            return _target.QueryOver<T>(entityName);
        }

        public   IQueryOver<T, T> QueryOver<T>(string entityName, Expression<Func<T>> alias) where T : class
        {
            return _target.QueryOver(entityName, alias);
        }

        public   IQuery CreateQuery(string queryString)
        {
            return _target.CreateQuery(queryString);
        }

        public   IQuery CreateFilter(object collection, string queryString)
        {
            return _target.CreateFilter(collection, queryString);
        }

        /// <summary>
        /// Looks up a query declared in the mappings under that name.
        /// </summary>
        public   IQuery GetNamedQuery(string queryName)
        {
            return _target.GetNamedQuery(queryName);
        }

        public   ISQLQuery CreateSQLQuery(string queryString)
        {
            return _target.CreateSQLQuery(queryString);
        }

        /// <summary>
        /// Detaches every instance from the wrapped session and drops pending changes that were not
        /// flushed.
        /// </summary>
        public   void Clear()
        {
            _target.Clear();
        }

        public   object Get(Type clazz, object id)
        {
            return _target.Get(clazz, id);
        }

        public   object Get(Type clazz, object id, LockMode lockMode)
        {
            return _target.Get(clazz, id, lockMode);
        }

        public   object Get(string entityName, object id)
        {
            return _target.Get(entityName, id);
        }

        public   T Get<T>(object id)
        {
            return _target.Get<T>(id);
        }

        public   object Get(string entityName, object id, LockMode lockMode)
        {
            return _target.Get(entityName, id);
        }

        public   T Get<T>(object id, LockMode lockMode)
        {
            return _target.Get<T>(id, lockMode);
        }

        public   string GetEntityName(object obj)
        {
            return _target.GetEntityName(obj);
        }

        /// <summary>
        /// Filters are enabled per session; filter parameters are set on the returned IFilter.
        /// </summary>
        public   IFilter EnableFilter(string filterName)
        {
            return _target.EnableFilter(filterName);
        }

        public   IFilter GetEnabledFilter(string filterName)
        {
            return _target.GetEnabledFilter(filterName);
        }

        public   void DisableFilter(string filterName)
        {
            _target.DisableFilter(filterName);
        }

        public   IMultiQuery CreateMultiQuery()
        {
            return _target.CreateMultiQuery();
        }

        /// <summary>
        /// The value returned here is the wrapped session, whereas the IStatelessSession version
        /// above returns this proxy, so calls chained on this result bypass the proxy.
        /// </summary>
        public   ISession SetBatchSize(int batchSize)
        {
            return _target.SetBatchSize(batchSize);
        }

        public   NHibernate.Engine.ISessionImplementor GetSessionImplementation()
        {
            return _target.GetSessionImplementation();
        }

        /// <summary>
        /// Explicit IStatelessSession member: it closes the wrapped session but does not pass back
        /// the connection that the public Close returns.
        /// </summary>
        void IStatelessSession.Close()
        {
            _target.Close();
        }

        public   IMultiCriteria CreateMultiCriteria()
        {
            return _target.CreateMultiCriteria();
        }

        public   ISession GetSession(EntityMode entityMode)
        {
            return _target.GetSession(entityMode);
        }

        /// <summary>
        /// LINQ queries built here are translated and executed by the wrapped session.
        /// </summary>
        public   IQueryable<T> Query<T>()
        {
            return _target.Query<T>();
        }

        public   IQueryable<T> Query<T>(string entityName)
        {
            return _target.Query<T>(entityName);
        }

        /// <summary>
        /// These properties read and write the wrapped session's values directly; the proxy keeps
        /// no copies, so a change made through either object is seen through both.
        /// </summary>
        public   FlushMode FlushMode
        {
            get { return _target.FlushMode; }
            set { _target.FlushMode = value; }
        }
        public CacheMode CacheMode
        {
            get { return _target.CacheMode; }
            set { _target.CacheMode = value; }
        }
        public   ISessionFactory SessionFactory
        {
            get { return _target.SessionFactory; }
        }
        public   DbConnection Connection
        {
            get { return _target.Connection; }
        }
        public   bool IsOpen
        {
            get { return _target.IsOpen; }
        }
        public   bool IsConnected
        {
            get { return _target.IsConnected; }
        }
        /// <summary>
        /// Sets whether entities loaded from now on are read-only by default.
        /// </summary>
        public   bool DefaultReadOnly
        {
            get { return _target.DefaultReadOnly; }
            set { _target.DefaultReadOnly = value; }
        }

        /// <summary>
        /// The transaction currently bound to the wrapped session.
        /// </summary>
        public   ITransaction Transaction
        {
            get { return _target.Transaction; }
        }

        /// <summary>
        /// Counts of the entities and collections that the wrapped session currently holds.
        /// </summary>
        public NHibernate.Stat.ISessionStatistics Statistics
        {
            get { return _target.Statistics; }
        }
    }
}
