/*
 * Measures one run of a synchronous or asynchronous action. It can warm up with a first run, then
 * forces a full garbage collection and times the run with a Stopwatch. It also records how many
 * collections each generation had during the run and how many CPU cycles the thread used. Stage
 * flags select the high priority and warm-up steps. Start blocks on StartAsync, and each result is
 * also kept in _result.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Rhythm.Diagnostics
{
    public class CodeTimer<T>
    {
        /// <summary>
        /// Flags tested bitwise for high priority and warm-up.
        /// </summary>
        private CodeTimerStage m_stage;

        private Func<T> m_action;

        /// <summary>
        /// With no action stored, the parameterless StartAsync throws ArgumentNullException. Only
        /// the overload that takes actions can run this timer.
        /// </summary>
        public CodeTimer(string actionName, CodeTimerStage stage)
        {
            this.m_stage = stage;
            m_actionName = actionName;
        }

        public CodeTimer(string actionName, CodeTimerStage stage, Func<T> action)
        {
            this.m_action = action;
            this.m_stage = stage;
            // An empty name falls back to the delegate's method name; a null action throws
            // NullReferenceException here.
            m_actionName = string.IsNullOrEmpty(actionName) ? action.Method.Name : actionName;
        }

        private Func<Task<T>> m_actionAsync;

        private string m_actionName;

        public CodeTimer(string actionName, CodeTimerStage stage, Func<Task<T>> action)
        {
            this.m_actionAsync = action;
            this.m_stage = stage;
            m_actionName = string.IsNullOrEmpty(actionName) ? action.Method.Name : actionName;
        }

        private CodeTimerResult<T> _result;

        /// <summary>
        /// For a synchronous action, StartAsync reaches no await, so its task is already complete
        /// when Result is read. An asynchronous action runs through Task.Run, so its continuations
        /// resume on pool threads while the caller blocks.
        /// </summary>
        public CodeTimerResult<T> Start()
        {
            if (m_action != null)
            {
                return StartAsync().Result;
            }
            else
            {
                return Task.Run(this.StartAsync).Result;
            }
        }

        public Task<CodeTimerResult<T>> StartAsync()
        {
            return StartAsync(this.m_action, this.m_actionAsync);
        }

        public async Task<CodeTimerResult<T>> StartAsync(Func<T> action, Func<Task<T>> actionAsync)
        {
            if (action == null && actionAsync == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // Raises the process priority class and the thread priority. Neither is restored
            // afterwards.
            if ((m_stage & CodeTimerStage.HighPriority) != 0)
            {
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;

                //提高当前线程的优先级
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
            }

            //预热
            if (m_stage.HasFlag(CodeTimerStage.Preapare))
            {
                // The warm-up result is discarded. Only the second run is measured.
                if (action != null)
                {
                    action.Invoke();
                }
                else
                {
                    await actionAsync.Invoke();
                }
            }

            // A forced collection before the snapshot keeps earlier garbage out of the counts, and
            // the forced collection itself is not counted.
            var maxGeneration = GC.MaxGeneration;
            //强制对所有代码进行垃圾回收
            GC.Collect(maxGeneration, GCCollectionMode.Forced);

            var gcCounts = new int[maxGeneration + 1];
            //获取当前各代的回收次数
            for (var i = 0; i <= maxGeneration; i++)
            {
                gcCounts[i] = GC.CollectionCount(i);
            }

            var threadTimeStart = GetCycleCount();
            // The thread id is recorded because after an await the run can finish on a different
            // thread.
            var startThreadId = Thread.CurrentThread.ManagedThreadId;
            var watch = new Stopwatch();
            watch.Start();

            T result;
            if (action != null)
            {
                result = action();
            }
            else if (actionAsync != null)
            {
                result = await actionAsync();
            }
            else
            {
                result = default;
            }

            watch.Stop();

            //计算该线程使用的CPU时间
            var threadTimeEnd = GetCycleCount();

            // Both readings are 0 where cycle counting is unavailable, giving 0 cycles. A run that
            // ends on another thread also gives 0 cycles.
            var cpuCycles = Thread.CurrentThread.ManagedThreadId == startThreadId ? threadTimeEnd - threadTimeStart : 0UL;

            var ts = watch.ElapsedMilliseconds;

            var ret = new CodeTimerResult<T>()
            {
                CpuCycles = cpuCycles,
                ElapsedTime = watch.Elapsed,
                ElapsedMilliseconds = ts,
                ActionName = this.m_actionName,
                Stage = this.m_stage,
                Result = result,
            };

            ret.GCGenerations = new int[maxGeneration + 1];
            // Each value is the difference between two counts: gen0 at 12 before and 15 after
            // gives 3 collections during the run.
            for (int i = 0; i <= maxGeneration; i++)
            {
                //获取GC.Collect()执行次数.
                var count = GC.CollectionCount(i) - gcCounts[i];
                ret.GCGenerations[i] = count;
            }

            this._result = ret;
            return ret;
        }

        /// <summary>
        /// Returns 0 on Mono, on non-Windows platforms, or when the native query throws.
        /// </summary>
        private static ulong GetCycleCount()
        {
            if (Runtime.IsMono || !Platforms.IsWindows)
            {
                return 0;
            }

            var cpuCycles = (ulong)0;
            try
            {
                NativeMethods.QueryThreadCycleTime(NativeMethods.GetCurrentThread(), ref cpuCycles);
                return cpuCycles;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
