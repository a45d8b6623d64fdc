using Castle.Windsor;

namespace Rhythm
{
    /// <summary>
    /// The application's root container. It creates no proxies: services that need transactions
    /// and exception handling are registered through their own managers.
    /// </summary>
    public class IoC : DependencyManager<object>
    {
        public IoC(DependencyManagerSetting setting) : base(setting)
        {
        }

        public static IoC Default { get; set; }

        /// <summary>
        /// Creates the Windsor container and makes it the default.
        /// </summary>
        public static IoC Initialize()
        {
            var ioc = new IoC(new DependencyManagerSetting
            {
                NoProxy = true,
                Container = new WindsorContainer()
            });
            Default = ioc;
            return ioc;
        }
    }
}
