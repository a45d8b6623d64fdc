/*
 * Runs a function as a task with its thread's priority set for the call. The Highest and Lowest
 * helpers pass their priority to StartNew, whose lambda swaps the priority in, calls the function
 * and swaps it back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Rhythm.Threading.Tasks
{
    public static class TaskFactoryExtensions
    {
        public static Task<T> StartNewHighestPriority<T>(this TaskFactory factory, Func<T> func)
        {
            return factory.StartNew(func, ThreadPriority.Highest);
        }

        public static Task<T> StartNewLowestPriority<T>(this TaskFactory factory, Func<T> func)
        {
            return factory.StartNew(func, ThreadPriority.Lowest);
        }

        /// <summary>
        /// Runs the function on a pool thread at the given priority, restoring the thread's own
        /// priority afterwards.
        /// </summary>
        public static Task<T> StartNew<T>(this TaskFactory factory, Func<T> func, ThreadPriority priority)
        {
            return factory.StartNew(() =>
            {
                var thread = Thread.CurrentThread;
                // Read inside the task, so the finally restores the running thread's own priority,
                // even when func throws.
                var old = thread.Priority;
                try
                {
                    thread.Priority = priority;
                    return func();
                }
                finally
                {
                    thread.Priority = old;
                }
            });
        }
    }
}
