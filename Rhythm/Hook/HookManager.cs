/*
 * Hands out hook helpers over HookTable<TClass>.Instance, the same per-type table that Interceptor
 * reads at call time.
 */
namespace Rhythm.Hook
{
    public class HookManager
    {
        public static readonly HookManager Instance = new HookManager();

        public HookManager()
        {
        }

        public ClassHookHelper<TClass> Of<TClass>() where TClass : class
        {
            return new ClassHookHelper<TClass>(HookTable<TClass>.Instance);
        }
    }
}
