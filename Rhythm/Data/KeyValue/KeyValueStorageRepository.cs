/*
 * NHibernate repository for key-value entities, adding no members beyond RepositoryBase's session
 * factory and accessor constructor.
 */
using NHibernate;

namespace Rhythm.Data.KeyValue
{
    public class KeyValueStorageRepository : RepositoryBase<KeyValueStorageEntity>
    {
        public KeyValueStorageRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor) { }
    }
}
