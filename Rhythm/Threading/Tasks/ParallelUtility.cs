/*
 * Splits a list into contiguous index ranges and runs each range on its own thread-pool task. It
 * returns one task per item, in the original item order. PartitionExecute chooses a partition
 * count with GetPartitionCount, allocates a TaskCompletionSource per item and starts one Task.Run
 * per range. The serial helpers walk their range in order and complete the matching sources. The
 * returned list is built before any range finishes, so it may still hold pending tasks.
 */
using Rhythm.Collections.Specialized;
using Rhythm.Threading.Tasks;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Rhythm.Threading.Tasks
{
    public static class ParallelUtility
    {
        /// <summary>
        /// Only hands out enumerator partitions from the standard Partitioner and runs nothing
        /// itself. The default count is the smaller of item and processor count, so 3 items on 8
        /// processors gives 3 partitions.
        /// </summary>
        public static IList<IEnumerator<TItem>> GetPartitions<TItem>(IList<TItem> items, int? partitionCount = null) 
        {
            int itemCount = items.Count();
            // With no items there are no partitions, as PartitionExecute starts no tasks.
            if (itemCount == 0)
                return new List<IEnumerator<TItem>>();
            int processorCount = System.Environment.ProcessorCount;
            int count = partitionCount ?? ((itemCount > processorCount) ? processorCount : itemCount);
            return Partitioner.Create<TItem>(items).GetPartitions(count);
        }

        /// <summary>
        /// Each call to func receives the item, its index in the list and the index of its
        /// partition.
        /// </summary>
        public static IList<Task<TResult>> PartitionExecute<TItem, TResult>(this IList<TItem> items, Func<TItem, int, int, Task<TResult>> func, int? partitionCount = null)
        {
            int itemCount = items.Count();
            if (itemCount == 0)
                return new List<Task<TResult>>();

            int count = GetPartitionCount(itemCount, partitionCount);
            
            // Initiate requested number of partitions and create tasks.
            var taskSources = CreateTaskSources<TResult>(itemCount);
            // When there are at least as many partitions as items, each item gets a range of its
            // own and no further partitions are started.
            if (count >= itemCount)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    // Copies are captured because the lambda would otherwise read the single loop
                    // variable i after it has moved on.
                    int start = i;
                    int end = i;
                    int localPsIndex = i;

                    Task.Run(() => 
                    { 
                        TasksExecuteSerial<TItem, TResult>(taskSources, func, items, localPsIndex, start, end); 
                    });
                }
            }
            else
            {
                // Ranges are even, with the remainder added to the last one: 10 items in 3
                // partitions gives range 3, spare 1, and ranges 0-2, 3-5 and 6-9.
                int range = itemCount / count;
                int spare = itemCount % count;

                for (int i = 0; i < count; i++)
                {
                    int start = i * range;
                    int end = start + range - 1;
                    if (i == (count - 1))
                        end += spare;

                    int localPsIndex = i;

                    Task.Run(() => 
                    {
                        TasksExecuteSerial<TItem, TResult>(taskSources, func, items, localPsIndex, start, end);
                    });
                }
            }

            // The list reads each source's Task across indices 0 to itemCount, so entry i belongs
            // to item i whichever partition ran it.
            return new SegmentList<TaskCompletionSource<TResult>, Task<TResult>>(taskSources, x => x.Task, 0, itemCount);
        }

        private static TaskCompletionSource<TResult>[] CreateTaskSources<TResult>(int count)
        {
            var taskSources = new TaskCompletionSource<TResult>[count];
            for (int i = 0; i < count; i++)
                taskSources[i] = new TaskCompletionSource<TResult>();

            return taskSources;
        }

        public static IList<Task> PartitionExecute<TItem>(IList<TItem> items, Action<TItem, int, int> func, int? partitionCount = null)
        {
            // Adapts the action to the synchronous overload by returning a placeholder 1, then
            // exposes the Task<int> list as plain tasks.
            var tasks = PartitionExecute(items, (item, i, j) => { func(item, i, j); return 1; }, partitionCount);
            return new SegmentList<Task<int>, Task>(tasks, x => x, 0, tasks.Count);
        }

        /// <summary>
        /// There is no empty check here: with zero items GetPartitionCount gives 0, the first
        /// branch loops zero times and an empty list is returned.
        /// </summary>
        public static IList<Task<TResult>> PartitionExecute<TItem, TResult>(IList<TItem> items, Func<TItem, int, int, TResult> func, int? partitionCount = null)
        {
            int itemCount = items.Count();
            int count = GetPartitionCount(itemCount, partitionCount);

            // Initiate requested number of partitions and create tasks.
            var taskSources = CreateTaskSources<TResult>(itemCount);
            if (count >= itemCount)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    int start = i;
                    int end = i;
                    int localPsIndex = i;

                    Task.Run(() => { ExecuteSerial<TItem, TResult>(taskSources, func, items, localPsIndex, start, end); });
                }
            }
            else
            {
                int range = itemCount / count;
                int spare = itemCount % count;

                for (int i = 0; i < count; i++)
                {
                    int start = i * range;
                    int end = start + range - 1;
                    if (i == (count - 1))
                        end += spare;

                    int localPsIndex = i;

                    Task.Run(() => { ExecuteSerial<TItem, TResult>(taskSources, func, items, localPsIndex, start, end); });
                }
            }

            return new SegmentList<TaskCompletionSource<TResult>, Task<TResult>>(taskSources, x => x.Task, 0, itemCount);
        }

        private static void TasksExecuteSerial<TItem, TResult>(TaskCompletionSource<TResult>[] taskSources, Func<TItem, int, int, Task<TResult>> func, 
            IList<TItem> items, int psIndex, int start, int end)
        {
            Task<TResult> prevTask = null;
            for (int i = start; i <= end; i++)
            {
                int localIndex = i;
                var item = items[localIndex];

                var taskSource = taskSources[localIndex];
                Task<TResult> task;
                try
                {
                    // The first item calls func directly, and each later item starts through a
                    // continuation on the previous item's task, so a range runs serially.
                    task = prevTask == null ? 
                        func(item, localIndex, psIndex) : 
                        prevTask.ContinueWith(() => func(item, localIndex, psIndex));
                }
                catch (Exception ex)
                {
                    // A synchronous throw from func becomes a faulted task, so the item's source
                    // still gets an outcome and the chain continues from it.
                    task = Task.FromException<TResult>(ex);
                }

                TaskUtility.Wrap(taskSource, task);

                prevTask = task;
            }
        }

        private static void ExecuteSerial<TItem, TResult>(TaskCompletionSource<TResult>[] taskSources, Func<TItem, int, int, TResult> func,
            IList<TItem> items, int psIndex, int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                int localIndex = i;
                var item = items[localIndex];
                // Each item is completed separately, so an exception fails only that item's task
                // and the rest of the range still runs.
                try
                {
                    var returnValue = func(item, localIndex, psIndex);
                    taskSources[localIndex].SetResult(returnValue);
                }
                catch (Exception ex)
                {
                    taskSources[localIndex].SetException(ex);
                }
            }
        }

        public static int GetPartitionCount(int itemCount, int? partitionCount = null)
        {
            int processorCount = System.Environment.ProcessorCount;
            // An explicit partitionCount is used as given. Otherwise, with 8 processors, 20 items
            // gives 8 and 5 items gives 5.
            return partitionCount ?? (itemCount > processorCount && itemCount > 1 ? processorCount : itemCount);
        }
    }
}
