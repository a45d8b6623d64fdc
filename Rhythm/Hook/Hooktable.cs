/*
 * Stores hook delegates per method and finds them for an intercepted method. Each method's list is
 * reachable both by its MethodInfo and by the string key from ReflectionUtility.GetKey. Both maps
 * share one list object, so a hook added once is seen by either lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhythm.Reflection;

namespace Rhythm.Hook
{
    internal class Hooktable : IHookTable
    {
        protected List<Hooktable> parents;
        private readonly Dictionary<MethodInfo, List<Action<HookedInvocation>>> referenceMap = new Dictionary<MethodInfo, List<Action<HookedInvocation>>>();
        private readonly Dictionary<string, List<Action<HookedInvocation>>> keyMap = new Dictionary<string, List<Action<HookedInvocation>>>();

        public Dictionary<MethodInfo, List<Action<HookedInvocation>>> Hooks
        {
            get
            {
                return referenceMap;
            }
        }

        /// <summary>
        /// Only the first hook for a method creates a list and writes the key entry. If another
        /// MethodInfo with the same key was added earlier, the key then points to the newer list.
        /// </summary>
        public void AddHook(MethodInfo method, Action<HookedInvocation> hook)
        {
            var map = referenceMap;
            List<Action<HookedInvocation>> hooks;
            if (!map.TryGetValue(method, out hooks))
            {
                hooks = new List<Action<HookedInvocation>>();
                map[method] = hooks;
                keyMap[GetMethodKeyWithReturnType(method)] = hooks;
            }
            hooks.Add(hook);
        }

        /// <summary>
        /// Search order is this table by MethodInfo, then by key, then each direct parent's two
        /// maps in list order; a parent's own parents are not consulted. The live list is returned,
        /// so changes to it change the table.
        /// </summary>
        public List<Action<HookedInvocation>> GetHooks(MethodInfo method)
        {
            var key = GetMethodKeyWithReturnType(method);
            List<Action<HookedInvocation>> hooks;
            if ((referenceMap.Count > 0 && referenceMap.TryGetValue(method, out hooks))
                || (keyMap.Count > 0 && keyMap.TryGetValue(key, out hooks)))
            {
                return hooks;
            }
            if (parents != null && parents.Count > 0)
            {
                for (int i = 0; i < parents.Count; i++)
                {
                    var parent = parents[i];
                    if ((parent.referenceMap.Count > 0 && parent.referenceMap.TryGetValue(method, out hooks))
                        || (parent.keyMap.Count > 0 && parent.keyMap.TryGetValue(key, out hooks)))
                    {
                        return hooks;
                    }
                }
            }
            // A closed generic method also finds the hooks added for its definition.
            return method.IsConstructedGenericMethod ? GetHooks(method.GetGenericMethodDefinition()) : null;
        }

        private static string GetMethodKeyWithReturnType(MethodInfo method)
        {
            return ReflectionUtility.GetKey(method);
        }
    }
}
