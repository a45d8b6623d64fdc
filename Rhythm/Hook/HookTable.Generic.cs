/*
 * Keeps a single hook table per class type, created in the static constructor, and links it to the
 * tables of every type that GetAllInheritTypes reports except object, so hooks on ancestors can be
 * reached from descendants.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhythm.Reflection;

namespace Rhythm.Hook
{
    internal class HookTable<TClass> : Hooktable
    {
        private static readonly Type type;
        private static readonly List<Type> allInheritTypes;
        public static readonly HookTable<TClass> Instance;
        static HookTable()
        {
            type = TypeTable<TClass>.Type;
            allInheritTypes = ReflectionUtility.GetAllInheritTypes(type);
            // Created last because the constructor reads allInheritTypes.
            Instance = new HookTable<TClass>();
        }

        internal HookTable()
        {
            var allInheritTypes = HookTable<TClass>.allInheritTypes;
            if (allInheritTypes != null)
            {
                parents = new List<Hooktable>(allInheritTypes.Count);
                for (int i = 0; i < allInheritTypes.Count; i++)
                {
                    Type item = allInheritTypes[i];
                    if (item == TypeTable<object>.Type)
                    {
                        continue;
                    }
                    // Reading Instance runs that type's static constructor, so ancestor tables are
                    // built recursively before being added.
                    var ht = (Hooktable)(typeof(HookTable<>).MakeGenericType(item).GetField("Instance").GetValue(null));
                    parents.Add(ht);
                }
            }
        }
    }
}
