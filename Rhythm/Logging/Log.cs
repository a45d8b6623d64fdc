/*
 * Hands out loggers from one process-wide provider, which is either set directly or discovered in
 * the background. Initialize() installs a proxy at once, so loggers can be requested straight
 * away. It then tries a master provider, falls back to a slave provider and finally to a null
 * provider. The chosen provider resolves the proxy and replaces it as the provider.
 */
using System;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Log
    {
        private static ILoggerProvider provider;
        private static ILoggerProvider _wrapper;

        public static ILoggerProvider Wrapper { get { return _wrapper; } }

        public static ILoggerProvider Provider { get { return provider; } }

        public static ILogger For(Type type)
        {
            // Before any Initialize call, callers get a NullLogger rather than an exception.
            if (provider == null) return new NullLogger();
            // A non-null logger from the wrapper takes precedence; a null result falls back to the
            // provider.
            return _wrapper?.For(type) ?? provider.For(type);
        }

        public static ILogger For(string name)
        {
            if (provider == null) return new NullLogger();
            return _wrapper?.For(name) ?? provider.For(name);
        }

        public static ILogger For<T>()
        {
            if (provider == null) return new NullLogger();
            return _wrapper?.For<T>() ?? provider.For<T>();
        }

        public static void Initialize(ILoggerProvider loggerProvider)
        {
            if (loggerProvider == null)
                throw new ArgumentNullException(nameof(loggerProvider));

            provider = loggerProvider;
        }

        public static object Initialize()
        {
            var preinited = new PreInitedLoggerProviderProxy();
            provider = preinited;
            // The returned task is dropped, so the proxy goes back to the caller while discovery
            // runs.
            PreInitializeAsync(preinited);
            return preinited;
        }

        private static async Task<ILoggerProvider> PreInitializeAsync(PreInitedLoggerProviderProxy proxy)
        {
            // This local shadows the static field, which changes only through the Initialize call
            // at the end.
            ILoggerProvider provider;
            try
            {
                provider = LoggerProviderManager.FindMasterLoggerProvider();
                await provider.InitializeAsync();
                proxy.Resolve(provider);
            }
            catch (Exception masterEx)
            {
                try
                {
                    provider = LoggerProviderManager.FindSlaveLoggerProvider();
                    await provider.InitializeAsync();
                    // The master failure is reported through the slave provider; if the slave
                    // fails to load, initialize or log, the null provider is used instead.
                    provider.For("MasterLoggerProvider").Fatal("初始化 master 日志组件，失败，" + masterEx.Message, masterEx);
                }
                catch (Exception)
                {
                    provider = new NullLoggerProvider();
                }
                proxy.Resolve(provider);
            }
            Initialize(provider);
            return provider;
        }
    }
}
