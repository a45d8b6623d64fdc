/*
 * Writes each prepared SQL statement to the info log, along with each entity save, entity delete,
 * collection update and collection removal. It also holds the HasChange flag that
 * EntityChangeEventListener raises. The decision to log is read from the logger once, in the
 * constructor, so a later change to the info level does not reach an interceptor that already
 * exists.
 */
using Rhythm.Logging;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Type;

namespace Rhythm.Data
{
    /// <summary>
    /// session拦截器
    /// </summary>
    internal sealed class SessionInterceptor : EmptyInterceptor, IEntityChangeInterceptor
    {
        private bool hasChange;
        private bool isLog;
        private ILogger logger = Log.For<SessionInterceptor>();
        public SessionInterceptor()
        {
            isLog = logger.IsInfoEnabled;
        }

        /// <summary>
        /// EntityChangeEventListener sets this to true on save-or-update and delete events, through
        /// IEntityChangeInterceptor; nothing in this class resets it.
        /// </summary>
        public bool HasChange
        {
            get { return hasChange; }
            set { hasChange = value; }
        }


        public override SqlString OnPrepareStatement(SqlString sql)
        {
            if (isLog)
                logger.Info("Execute SQL: " + sql);
            // The statement is passed on unchanged, so logging never alters the SQL that is
            // executed.
            return sql;
        }

        public override bool OnSave(object entity, object id, object[] state, string[] propertyNames, IType[] types)
        {
            if(isLog)
                logger.Info($"OnSave Entity: {entity}#{id}");
            // Returning false tells NHibernate that the entity's state array was not modified in
            // this callback.
            return false;
        }

        public override void OnDelete(object entity, object id, object[] state, string[] propertyNames, IType[] types)
        {
            if(isLog)
                logger.Info($"OnDelete Entity: {entity}#{id}");
        }

        public override void OnCollectionUpdate(object collection, object key)
        {
            if(isLog)
                logger.Info($"OnCollectionUpdate: {collection}#{key}");
        }

        public override void OnCollectionRemove(object collection, object key)
        {
            if(isLog)
                logger.Info($"OnCollectionRemove: {collection}#{key}");
        }
    }
}
