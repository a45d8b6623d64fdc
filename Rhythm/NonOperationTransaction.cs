/*
 * Wraps a transaction that is already running. Nested callers get a handle whose Begin, Commit and
 * Dispose do nothing, which leaves the outer owner to finish the transaction, while Rollback and
 * Enlist still reach the real transaction.
 */
using System.Data;
using System.Data.Common;
using Rhythm.Transaction;

namespace Rhythm {
    class NonOperationTransaction : ITransaction {
        private ITransaction actual;
        public NonOperationTransaction(ITransaction tx) {
            actual = tx;
        }

        public bool IsActive => actual?.IsActive ?? false;

        public bool WasCommitted => actual?.WasCommitted ?? false;

        public bool WasRolledBack => actual?.WasRolledBack ?? false;

        public bool WasDisposed => actual.WasDisposed;

        public void Begin() {
            
        }

        public void Begin(IsolationLevel isolationLevel) {
         
        }

        public void Commit() {
        
        }

        public void Enlist(DbCommand command) {
            actual.Enlist(command);
        }

        /// <summary>
        /// A nested rollback goes straight to the shared transaction. The outer owner's later
        /// Commit then finds it rolled back and throws.
        /// </summary>
        public void Rollback() {
            actual.Rollback();
        }

        public void Dispose() {
            
        }
    }
}
