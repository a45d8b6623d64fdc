using NHibernate;
using NHibernate.Event;

namespace Rhythm.Data
{
    public static class SessionUtility
    {
        /// <summary>
        /// Appends the listener to the save, update and delete listeners.
        /// </summary>
        public static void AddChangeEventListener<T>(EventListeners listeners, T listener)
            where T : ISaveOrUpdateEventListener, IDeleteEventListener
        {
            listeners.SaveOrUpdateEventListeners = Append(listeners.SaveOrUpdateEventListeners, listener);
            listeners.SaveEventListeners = Append(listeners.SaveEventListeners, listener);
            listeners.UpdateEventListeners = Append(listeners.UpdateEventListeners, listener);
            listeners.DeleteEventListeners = Append(listeners.DeleteEventListeners, listener);
        }

        /// <summary>
        /// The session of the database bound to the context, created on first use and disposed
        /// with the context. The master database's is the context's ISession service.
        /// </summary>
        public static ILazyValue<ISession> GetContextSession(IContext context, DatabaseInstance database)
        {
            if (database.Name == DatabaseInstance.MasterName)
            {
                return context.ServiceProvider.GetContextValue<ISession>();
            }
            return context.GetOrAddContextValue(typeof(ISession).FullName + "#" + database.Name, () => database.SessionLazyFactory.Create(context));
        }

        private static TListener[] Append<TListener>(TListener[] listeners, TListener listener)
        {
            var list = new TListener[(listeners?.Length ?? 0) + 1];
            listeners?.CopyTo(list, 0);
            list[list.Length - 1] = listener;
            return list;
        }
    }
}
