/*
 * Exceptions for transaction failures: a base one with a message and an optional inner exception,
 * and a derived rolled-back one with a message only.
 */
using System;

namespace Rhythm.Transaction
{
    [Serializable]
    public class TransactionException : Exception
    {
        public TransactionException(string message) : base(message)
        {
        }

        public TransactionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class TransactionRollbackedException : TransactionException
    {
        public TransactionRollbackedException(string message) : base(message)
        {
        }
    }
}
