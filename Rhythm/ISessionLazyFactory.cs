using System;
using NHibernate;
using NHibernate.Context;

namespace Rhythm
{
    /// <summary>
    /// Creates the session of one database for a context.
    /// </summary>
    public interface ISessionLazyFactory : ILazyValueFactory<ISession>, ICurrentSessionContext, IDisposable
    {
        bool Exists(IContext context);
    }
}
