using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhythm.Hook
{
    /// <summary>
    /// The hooks of one class, by method.
    /// </summary>
    public interface IHookTable
    {
        void AddHook(MethodInfo method, Action<HookedInvocation> hook);

        List<Action<HookedInvocation>> GetHooks(MethodInfo method);
    }
}
