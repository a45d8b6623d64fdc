using System;
using System.Data;
using System.Data.Common;
using NHibernate;
using Rhythm.ErrorHandling;

namespace Rhythm.Transaction {
    /// <summary>
    /// Concretion of a Transaction using NHibernate to provide the underlying work.
    /// </summary>
    internal class TransactionTaken : ITransaction {
        /// <summary>
        /// Session the encapsulated NHibernate transaction belongs to.
        /// </summary>
        private ISession session;
        /// <summary>
        /// Disposing this wrapper is what lets the factory start a new transaction on this thread.
        /// </summary>
        private NHibernate.ITransaction transaction;
        
        public TransactionTaken(ISession session, NHibernate.ITransaction tx) {
            if (tx == null)
                throw new ArgumentNullException("tx");
            if (session == null)
                throw new ArgumentNullException("session");

            this.session = session;
            this.transaction = tx;
        }

        #region ITransaction Members

        /// <summary>
        /// Indicates if this transaction is still active.
        /// </summary>
        public bool IsActive {
            get { return transaction != null && transaction.IsActive; }
        }

        /// <summary>
        /// Was this tranaction committed?
        /// </summary>
        public bool WasCommitted {
            get { return transaction != null && transaction.WasCommitted; }
        }

        /// <summary>
        /// Was this transaction rolled back?
        /// </summary>
        public bool WasRolledBack {
            get { return transaction != null && transaction.WasRolledBack; }
        }

        /// <summary>
        /// Was this transaction disposed?
        /// </summary>
        public bool WasDisposed {
            // Set by Dispose; the factory reads it to decide whether this transaction can still be
            // shared.
            get;
            set;
        }

        /// <summary>
        /// Does nothing; the underlying transaction is already begun.
        /// </summary>
        public void Begin() {
            
        }

        /// <summary>
        /// Does nothing; the underlying transaction is already begun.
        /// </summary>
        public void Begin(IsolationLevel isolationLevel) {
            
        }

        /// <summary>
        /// Commit the sql transaction
        /// </summary>
        public void Commit() {
            // A nested participant may already have rolled back the shared transaction; committing
            // it would then fail, so this reports the rollback explicitly.
            if (transaction.WasRolledBack)
                throw new TransactionRollbackedException("事物在提交之前已被回滚，不能提交。请确认您是否在子事物中执行了回滚。");
            // Repeated commits are rejected instead of being passed on to NHibernate.
            if (transaction.WasCommitted)
                throw new TransactionException("事务已经提交过了，不能重复提交。");

            transaction.Commit();
        }

        /// <summary>
        /// Enlist a command in a transaction
        /// </summary>
        /// <param name="command">Command to enlist.</param>
        public void Enlist(DbCommand command) {
            transaction.Enlist(command);
        }

        /// <summary>
        /// Rollback the transaction
        /// </summary>
        public void Rollback() {
            transaction.Rollback();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose of the underlying transaction once.
        /// </summary>
        public void Dispose() {
            // Idempotent: a second call does nothing.
            if (WasDisposed) {
                return;
            }
            transaction.Dispose();
            this.WasDisposed = true;
        }

        #endregion
    }
}
