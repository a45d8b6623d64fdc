/*
 * Hands out repositories for one context and keeps a separate cache for each database of the
 * MultiDatabaseManager. On the first request for an entity type, a repository is resolved from the
 * dependency manager, given that database's session for the context, and cached. Later requests
 * through the same manager then return that same object. For and For<TEntity> always use the
 * "master" database, and OfDbNamed selects another by name. Dispose disposes the sessions flagged
 * as created here and releases every cached repository back to the container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using Rhythm.Data;
using Rhythm.Reflection;
using Rhythm.Transaction;

namespace Rhythm {
    public class RepositoryContextManager : IRepositoryContextManager, IDisposable {

        private static readonly Type reposInterfaceGeneric = RepositoryUtility.reposInterfaceGeneric;
        private static readonly Type reposBaseGeneric = RepositoryUtility.reposBaseGeneric;
        private static readonly Type queryProviderGeneric = RepositoryUtility.queryProviderGeneric;

        private readonly DependencyManager<IRepository> _dependency;
        private readonly Dictionary<string, DatabaseRepositoryInfo> _dbInstanceMap;
        private readonly DatabaseRepositoryInfo _masterInstanceMap;
        private MultiDatabaseManager _multiDatabase;
        private DatabaseInstance masterDatabase;
        private IContext context;

        public RepositoryContextManager(IContext context, MultiDatabaseManager multiDatabase, DependencyManager<IRepository> dependency) {
            this.context = context;
            _dependency = dependency;
            _multiDatabase = multiDatabase;
            var map = multiDatabase.Databases;
            _dbInstanceMap = new Dictionary<string, DatabaseRepositoryInfo>(map.Count);
            foreach (var m in map) {
                _dbInstanceMap[m.Key] = new DatabaseRepositoryInfo(m.Value);
            }
            // MultiDatabaseManager.Databases must contain a "master" entry, or construction throws
            // KeyNotFoundException.
            _masterInstanceMap = _dbInstanceMap["master"];
        }

        /// <summary>
        /// The new manager shares the database set and dependency manager but builds its own
        /// per-database maps for the given context.
        /// </summary>
        public RepositoryContextManager BeginContext(IContext context) {
            return new RepositoryContextManager(context, _multiDatabase, _dependency);
        }

        /// <summary>
        /// An unknown dbName throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public IRepository<TEntity> OfDbNamed<TEntity>(string dbName) where TEntity : class {
            return ResolveByEntityGenericType<TEntity>(_dbInstanceMap[dbName]);
        }

        public IRepository<TEntity> For<TEntity>() where TEntity : class {
            return ResolveByEntityGenericType<TEntity>(_masterInstanceMap);
        }

        public IRepository For(Type entityType) {
            return ResolveByEntityType(entityType, _masterInstanceMap);
        }

        /// <summary>
        /// Reports only whether a repository is registered for the type. It does not check whether
        /// one is cached here or which database it would use.
        /// </summary>
        public bool HasFor(Type entityType) {
            return _dependency.HasComponent(RepositoryUtility.GetInterfaceType(entityType));
        }

        private string Named(Type type, string dbName) {
            return DependencyUtility.Named(type, dbName);
        }

        private IRepository<TEntity> ResolveByEntityGenericType<TEntity>(DatabaseRepositoryInfo map) where TEntity : class {
            var type = TypeTable<TEntity>.Type;
            IRepository repository;
            if (map.TryGetValue(type,out repository)) {
                return (IRepository<TEntity>)repository;
            }

            // Returns null rather than throwing when no repository is registered for TEntity.
            // Nothing is cached in that case, so a later call tries again.
            if(!_dependency.TryResolve(out IRepository<TEntity> repos)) {
                return null;
            }
            // The session is set before caching. If setting it throws, the repository is never
            // stored in the map.
            SetSession(map, repos);
            map[type] = repos;
            return repos;
        }

        private IRepository ResolveByEntityType(Type entityType,DatabaseRepositoryInfo map) {
            if (map.TryGetValue(entityType, out var repos)) {
                return repos;
            }
            if (!_dependency.TryResolve(RepositoryUtility.GetInterfaceType(entityType), out var templateComponent)) {
                return null;
            }
            var newRepos = (IRepository)templateComponent;
            SetSession(map, newRepos);
            map[entityType] = newRepos;
            return newRepos;
        }

        private void SetSession(DatabaseRepositoryInfo map, IRepository repos) {
            // Gets the session value for this manager's context from the database's info and hands
            // it to the repository's accessor.
            var lazyValue = map.GetOrCreateSession(context);
            repos.SessionAccessor.Set(lazyValue);
        }

        /// <summary>
        /// Errors are collected rather than thrown at once, so every database and every repository
        /// is still processed. All errors are then rethrown together as one AggregateException at
        /// the end.
        /// </summary>
        public void Dispose() {
            List<Exception> ex = null;
            foreach (var m in _dbInstanceMap) {
                // Sessions not flagged as created by this manager are left open.
                if (m.Value.sessionIsCreatedByThis) {
                    try {
                        m.Value.Session?.Dispose();
                    } catch (Exception e) {
                        (ex ?? (ex = new List<Exception>())).Add(e);
                    }
                }
               
                if(m.Value.Instances!=null)
                foreach (var r in m.Value.Instances) {
                    var repos = r.Value;
                    if (repos != null) {
                        // The session is cleared before the repository goes back to the pooled
                        // container, so a repository handed out again does not carry this
                        // context's session.
                        repos.SessionAccessor.Set(null);
                        try {
                            _dependency.Container.Release(repos);
                        } catch (Exception e) {
                            (ex ?? (ex = new List<Exception>())).Add(e);
                        }
                    }
                }
            }
            if (ex != null && ex.Count > 0) {
                throw new AggregateException("Error Dispose " + GetType().FullName, ex);
            }
        }
    }
}
