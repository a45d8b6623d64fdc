using NHibernate;

namespace Rhythm
{
    /// <summary>
    /// Holds the session a repository works with.
    /// </summary>
    public interface ISessionAccessor : IValueAccessor<ILazyValue<ISession>>
    {
    }

    /// <summary>
    /// A session accessor local to the current async flow.
    /// </summary>
    public class AsyncLocalSessionAccessor : AsyncLocalValueAccessor<ILazyValue<ISession>>, ISessionAccessor
    {
        public AsyncLocalSessionAccessor(string name) : base(name)
        {
        }
    }
}
