using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhythm.Depedency
{
    /// <summary>
    /// Collects assemblies and actions for a component until Build takes them; what is added
    /// after a Build goes to the next one.
    /// </summary>
    public class ComponentRegistrationSourceBuilder<T>
    {
        /// <summary>
        /// When false nothing is locked, so callers must keep the builder to one thread.
        /// </summary>
        private readonly bool isThreadSafe;
        private readonly int capacity;
        private List<Assembly> assemblies;
        private List<Action<T>> actions;

        public ComponentRegistrationSourceBuilder(bool isThreadSafe, int capacity)
        {
            this.isThreadSafe = isThreadSafe;
            this.capacity = capacity;
            assemblies = new List<Assembly>(capacity);
            actions = new List<Action<T>>(capacity);
        }

        public ComponentRegistrationSourceBuilder<T> AddAssembly(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }
            Locked(() =>
            {
                // A repeated assembly is ignored, while Run keeps repeated actions in the order
                // they were added.
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            });
            return this;
        }

        public ComponentRegistrationSourceBuilder<T> Run(Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            Locked(() => actions.Add(action));
            return this;
        }

        public RegistrationResult<T> Build()
        {
            RegistrationResult<T> result = null;
            Locked(() =>
            {
                // The result takes these very lists, and fresh ones replace them, so later adds
                // never change a result already built.
                result = new RegistrationResult<T>(assemblies, actions);
                assemblies = new List<Assembly>(capacity);
                actions = new List<Action<T>>(capacity);
            });
            return result;
        }

        private void Locked(Action action)
        {
            if (isThreadSafe)
            {
                // Locks on the builder itself, so outside code locking the same object also blocks
                // these calls.
                lock (this)
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }
    }
}
