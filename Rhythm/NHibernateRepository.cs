using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Impl;
using NHibernate.Linq;
using Rhythm.Data;

namespace Rhythm
{
    /// <summary>
    /// 标准仓储
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class NHibernateRepository<T> : RepositoryBase<T> where T : class
    {

        /// <summary>
        /// ctor
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public NHibernateRepository()
            : base(Rhythm.IoC.Default.Resolve<ISessionFactory>(),
                   Rhythm.IoC.Default.Resolve<ISessionAccessor>())

        {

        }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <param name="sessionAccessor"></param>
        public NHibernateRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor)
           : base(sessionFactory, sessionAccessor)
        {

        }

    }
}
