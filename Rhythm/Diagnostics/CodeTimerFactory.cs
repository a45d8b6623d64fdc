/*
 * Builds CodeTimer instances. A plain Action is wrapped into a Func that returns default VoidType,
 * so it takes the synchronous timing path.
 */
using System;
using System.Threading.Tasks;

namespace Rhythm.Diagnostics
{
    public class CodeTimerFactory
    {
        public static CodeTimer<VoidType> Create(string actionName, CodeTimerStage stage, Action action)
        {
            return Create<VoidType>(actionName, stage, () => { action(); return default(VoidType); });
        }

        public static CodeTimer<T> Create<T>(string actionName, CodeTimerStage stage, Func<Task<T>> action)
        {
            return new CodeTimer<T>(actionName, stage, action);
        }

        public static CodeTimer<T> Create<T>(string actionName, CodeTimerStage stage, Func<T> action)
        {
            return new CodeTimer<T>(actionName, stage, action);
        }
    }
}
