using System;
using System.Data;
using NHibernate;
using Rhythm.ErrorHandling;
using Rhythm.Reflection;

namespace Rhythm.Transaction {
    /// <summary>
    /// Provides a mechanism for creating/spawning <see cref="ITransaction"/> instances.
    /// </summary>
    public class TransactionFactory : ITransactionFactory {
        /// <summary>
        /// A thread-specific instance of the current transaction for this thread
        /// </summary>
        [ThreadStatic]
        private static TransactionTaken currentTransaction;

        /// <summary>
        /// The session factory whose current session is used to begin transactions.
        /// </summary>
        private ISessionFactory sessionFactory;

        /// <summary>
        /// Initializes a new instance of the TransactionFactory class.
        /// </summary>
        /// <param name="sessionFactory">Session factory to use.</param>
        public TransactionFactory(ISessionFactory sessionFactory) {
            if (sessionFactory == null) {
                throw new ArgumentNullException("sessionFactory");
            }
            this.sessionFactory = sessionFactory;
        }

        public void SetSessionFactory(ISessionFactory sessionFactory) {
            this.sessionFactory = sessionFactory;
        }

        #region ITransactionFactory Members

        public ITransaction BeginTransaction() {
            return InternalBeginTransaction(null);
        }

        public ITransaction BeginTransaction(IsolationLevel isolationLevel) {
            return InternalBeginTransaction(isolationLevel);
        }

        private ITransaction InternalBeginTransaction(IsolationLevel? isolationLevel) {

            // A new NHibernate transaction starts only when this thread has none or its last one
            // was disposed; otherwise callers share it through a no-op wrapper.
            if (currentTransaction == null || currentTransaction.WasDisposed) {

                ISession session = GetSession();
                NHibernate.ITransaction tx;
                try {
                    // Pending changes are flushed before the transaction begins; a flush failure
                    // is wrapped in TransactionException with the original as inner exception.
                    session.Flush();
                } catch (Exception ex) {
                    throw new TransactionException("系统在启动启动事务前尝试 Flush Session(NHibernate) ，但失败了，详细信息请查看 InnerException。", ex);
                }
                tx = isolationLevel == null ? session.BeginTransaction() : session.BeginTransaction(isolationLevel.Value);
                // Stored in a thread-static field, so nesting applies only within one thread;
                // async continuations on another thread will not see it.
                currentTransaction = new TransactionTaken(session, tx);
                return currentTransaction;
            }
            return new NonOperationTransaction(currentTransaction);
        }

        /// <summary>
        /// Get the NHibernate session
        /// </summary>
        /// <returns></returns>
        private ISession GetSession() {
            // Depends on the factory's current-session context being configured; otherwise
            // GetCurrentSession throws.
            return this.sessionFactory.GetCurrentSession();
        }

        #endregion
    }
}
