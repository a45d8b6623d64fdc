/*
 * Keeps one value of T per asynchronous flow in an AsyncLocal. Get returns what Set stored in the
 * current flow or in a flow it was started from, and the name only labels the accessor in the
 * debugger.
 */
using System.Diagnostics;
using System.Threading;

namespace Rhythm
{
    /// <summary>
    /// Async value accessor.
    /// </summary>
    [DebuggerDisplay("name={name}")]
    public class AsyncLocalValueAccessor<T> : IValueAccessor<T>
    {
        /// <summary>
        /// Accessor name
        /// </summary>
        private string name;

        /// <summary>
        /// AsyncLocal copies the value into child async operations, but a Set made inside a child
        /// flow does not reach the caller's flow.
        /// </summary>
        private readonly AsyncLocal<T> local = new AsyncLocal<T>();

        public AsyncLocalValueAccessor()
        { }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public AsyncLocalValueAccessor(string name)
        {
            this.name = name;
        }

        public T Get()
        {
            return local.Value;
        }

        public void Set(T value)
        {
            local.Value = value;
        }
    }
}
