/*
 * Provides NHibernate's logger factory, so its internal logging goes to NLog loggers named by type
 * full name or by key.
 */
using NHibernate;
using System;

namespace Rhythm.Logging.NLog
{
    public class NLogLoggerFactory : ILoggerFactory
    {
        public IInternalLogger LoggerFor(Type type)
        {
            return new NLogInternalLogger(global::NLog.LogManager.GetLogger(type.FullName));
        }

        public IInternalLogger LoggerFor(string keyName)
        {
            return new NLogInternalLogger(global::NLog.LogManager.GetLogger(keyName));
        }
    }
}
