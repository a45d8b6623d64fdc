/*
 * Base for typed repositories that adds a static Instance, which is resolved lazily.
 */
using NHibernate;
using Rhythm.Data;

namespace Rhythm {
    public abstract class NHibernateRepositoryBase<TEntity, TRepository> : NHibernateRepository<TEntity>
        where TEntity : class
        where TRepository : class, IRepository<TEntity> {

        /// <summary>
        /// Each closed TEntity/TRepository pair gets its own field. RepositoryManager.Default must
        /// be set before the first read of Instance, because the getter dereferences it.
        /// </summary>
        private static TRepository instance;
        public static TRepository Instance {
            get {
                if (instance == null) {
                    instance = RepositoryManager.Default.Resolve<TRepository>();
                }
                return instance;
            }
        }

        public NHibernateRepositoryBase() {
        }

        public NHibernateRepositoryBase(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor) {
        }
    }
}
