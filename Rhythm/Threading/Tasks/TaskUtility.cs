using System;
using System.Threading.Tasks;

namespace Rhythm.Threading.Tasks
{
    public static class TaskUtility
    {
        /// <summary>
        /// Completes the source with the task's outcome: its result, its exceptions, or
        /// cancellation.
        /// </summary>
        public static void Wrap<T>(TaskCompletionSource<T> source, Task<T> task)
        {
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) source.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) source.TrySetCanceled();
                else source.TrySetResult(t.Result);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Like Wrap, for a task without a result; the source gets 0 on success.
        /// </summary>
        public static void WrapVoidResult(TaskCompletionSource<int> source, Task task)
        {
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) source.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) source.TrySetCanceled();
                else source.TrySetResult(0);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Starts next once task has finished, whatever its outcome, and returns next's task.
        /// </summary>
        public static Task<TNew> ContinueWith<T, TNew>(this Task<T> task, Func<Task<TNew>> next)
        {
            return task.ContinueWith(t => next(), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
        }
    }
}
