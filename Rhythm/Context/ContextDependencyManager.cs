/*
 * A container-backed registry of ILazyValueFactory instances, set up by default with a singleton
 * lifestyle and no proxies. Register wraps a given factory instance as the component for its
 * closed ILazyValueFactory<T> service, optionally under a name. A static Default instance is
 * shared by every caller that reads it.
 */
using Castle.Core;
using Castle.MicroKernel.Registration;
using Rhythm.Context;

namespace Rhythm.Context
{
    public class ContextDependencyManager : DependencyManager<ILazyValueFactory>
    {
        public ContextDependencyManager() : this(new DependencyManagerSetting() { LifeStyle = LifestyleType.Singleton, NoProxy = true }) { }

        public ContextDependencyManager(DependencyManagerSetting setting) : base(setting)
        {
        }

        public void Register<T>(ILazyValueFactory<T> provider)
        {
            // A null name registers the factory without a name.
            Register(provider, null);
        }

        public void Register<T>(ILazyValueFactory<T> provider, string name)
        {
            ComponentRegistration<ILazyValueFactory<T>> reg = Component.For<ILazyValueFactory<T>>();
            // An empty name is treated like null, so the component stays unnamed.
            if (!string.IsNullOrEmpty(name))
            {
                reg = reg.Named(name);
            }

            this.Register<ILazyValueFactory<T>>(new ComponentRegistrationDef<ILazyValueFactory<T>>()
            {
                Registration = reg,
                Instance = provider,
            });
        }

        /// <summary>
        /// Settable, so a replacement affects every later read of Default.
        /// </summary>
        public static ContextDependencyManager Default { get; set; } = new ContextDependencyManager();
    }
}
