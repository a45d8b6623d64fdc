using System;
using System.Data;

namespace Rhythm.Transaction
{
    /// <summary>
    /// A method so marked runs in a transaction: committed on return, rolled back on a throw.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class TransactionalAttribute : Attribute
    {
        public IsolationLevel IsolationLevel { get; set; }
    }
}
