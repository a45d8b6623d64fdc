/*
 * A disposable transaction with Begin (optionally at an isolation level), Commit and Rollback,
 * flags for its state, and Enlist to attach a DbCommand.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Rhythm.Transaction
{
    public interface ITransaction : IDisposable
    {
        bool IsActive { get; }

        bool WasCommitted { get; }

        bool WasRolledBack { get; }

        bool WasDisposed { get; }

        void Begin();

        void Begin(IsolationLevel isolationLevel);

        void Commit();

        void Enlist(DbCommand command);

        void Rollback();
    }
}
