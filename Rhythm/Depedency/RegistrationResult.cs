using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhythm.Depedency
{
    /// <summary>
    /// What was queued for one component: the assemblies to scan and the actions to run on it.
    /// </summary>
    public class RegistrationResult<T>
    {
        public RegistrationResult(IList<Assembly> assemblies, IList<Action<T>> actions)
        {
            Assemblies = assemblies;
            Actions = actions;
        }

        public T Instance { get; set; }

        public IList<Assembly> Assemblies { get; }

        public IList<Action<T>> Actions { get; }

        /// <summary>
        /// Appends the other result's assemblies and actions after this one's.
        /// </summary>
        public void Merge(RegistrationResult<T> other)
        {
            if (other == null)
            {
                return;
            }
            foreach (var assembly in other.Assemblies)
            {
                if (!Assemblies.Contains(assembly))
                {
                    Assemblies.Add(assembly);
                }
            }
            foreach (var action in other.Actions)
            {
                Actions.Add(action);
            }
        }
    }
}
