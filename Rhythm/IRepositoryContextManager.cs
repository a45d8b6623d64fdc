/*
 * Disposable manager that begins repository contexts and resolves, or checks for, a repository by
 * entity type.
 */
using System;

namespace Rhythm
{
    public interface IRepositoryContextManager : IDisposable
    {
        RepositoryContextManager BeginContext(IContext context);
        IRepository For(Type entityType);
        bool HasFor(Type entityType);
        void Dispose();
    }
}
