using System;

namespace Rhythm.Logging
{
    /// <summary>
    /// Finds the logger providers Log starts with. Nothing names the NLog provider in code, so it
    /// is looked up by type name in this assembly.
    /// </summary>
    public static class LoggerProviderManager
    {
        private const string MasterLoggerProviderTypeName = "Rhythm.Logging.NLog.LoggerProvider";

        /// <summary>
        /// Returns a new NLog provider, not yet initialized; throws if the type is absent.
        /// </summary>
        public static ILoggerProvider FindMasterLoggerProvider()
        {
            var type = typeof(LoggerProviderManager).Assembly.GetType(MasterLoggerProviderTypeName, false);
            if (type == null)
                throw new InvalidOperationException("未找到 master 日志组件 " + MasterLoggerProviderTypeName);

            return (ILoggerProvider)Activator.CreateInstance(type);
        }

        /// <summary>
        /// No slave provider exists; returns null, so Log falls back to NullLoggerProvider.
        /// </summary>
        public static ILoggerProvider FindSlaveLoggerProvider()
        {
            return null;
        }
    }
}
