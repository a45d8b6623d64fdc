/*
 * Creates transactions, at the default or a given isolation level.
 */
using System.Data;

namespace Rhythm.Transaction
{
    public interface ITransactionFactory
    {
        ITransaction BeginTransaction();

        ITransaction BeginTransaction(IsolationLevel isolationLevel);
    }
}
