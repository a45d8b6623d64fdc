/*
 * Repository contract for T that combines writes and typed queries and exposes the NHibernate
 * session factory.
 */
using NHibernate;
using Rhythm.Collections;
using Rhythm.Data.Linq;

namespace Rhythm
{
    public interface INHibernateRepository<T> : IRepository<T>, Rhythm.Data.IXQueryProvider<T> where T : class
    {
        ISessionFactory SessionFactory { get; }
    }
}
