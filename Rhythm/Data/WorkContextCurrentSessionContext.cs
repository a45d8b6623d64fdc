using System;
using System.Linq;
using NHibernate;
using NHibernate.Context;
using NHibernate.Engine;

namespace Rhythm.Data
{
    /// <summary>
    /// NHibernate's current session (current_session_context_class): the session of the current
    /// work context for the database of this session factory.
    /// </summary>
    public class WorkContextCurrentSessionContext : ICurrentSessionContext
    {
        private readonly ISessionFactoryImplementor factory;

        public WorkContextCurrentSessionContext(ISessionFactoryImplementor factory)
        {
            this.factory = factory;
        }

        private DatabaseInstance database;

        public ISession CurrentSession()
        {
            // Found on first use: the database gets its session factory only after this is built.
            if (database == null)
            {
                var databases = IoC.Default.Resolve<MultiDatabaseManager>().Databases;
                database = databases.Values.FirstOrDefault(x => ReferenceEquals(x.SessionFactory, factory))
                    ?? throw new InvalidOperationException("No database of session factory " + factory.Settings.SessionFactoryName);
            }
            return SessionUtility.GetContextSession(WorkContext.Current, database).GetValue();
        }
    }
}
