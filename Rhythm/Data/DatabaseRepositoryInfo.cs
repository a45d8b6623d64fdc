using System;
using System.Collections.Generic;
using NHibernate;

namespace Rhythm.Data
{
    /// <summary>
    /// The repositories of one database handed out in one context, and the session they share.
    /// </summary>
    public class DatabaseRepositoryInfo
    {
        private readonly DatabaseInstance database;

        internal bool sessionIsCreatedByThis;

        public DatabaseRepositoryInfo(DatabaseInstance database)
        {
            this.database = database ?? throw new ArgumentNullException(nameof(database));
        }

        public Dictionary<Type, IRepository> Instances { get; private set; }

        /// <summary>
        /// The session, when this info created it and must dispose it.
        /// </summary>
        public ILazyValue<ISession> Session { get; private set; }

        public bool TryGetValue(Type type, out IRepository repository)
        {
            repository = null;
            return Instances != null && Instances.TryGetValue(type, out repository);
        }

        public IRepository this[Type type]
        {
            get => Instances[type];
            set => (Instances ?? (Instances = new Dictionary<Type, IRepository>()))[type] = value;
        }

        /// <summary>
        /// The context's session of this database; without a context a session of its own.
        /// </summary>
        public ILazyValue<ISession> GetOrCreateSession(IContext context)
        {
            if (Session != null)
            {
                return Session;
            }
            if (context == null)
            {
                Session = database.SessionLazyFactory.Create(null);
                sessionIsCreatedByThis = true;
                return Session;
            }
            return SessionUtility.GetContextSession(context, database);
        }
    }
}
