using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// Stands in for the logger provider while the real one is still being initialized. It hands
    /// out one QueuedLogger per name; Resolve points each of them at the real provider's logger of
    /// the same name and replays what they stored.
    /// </summary>
    public class PreInitedLoggerProviderProxy : ILoggerProvider
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, QueuedLogger> loggers = new Dictionary<string, QueuedLogger>();
        private ILoggerProvider provider;

        public Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Named by the type's full name, as the NLog provider names its loggers.
        /// </summary>
        public ILogger For(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            return For(type.FullName);
        }

        public ILogger For<T>()
        {
            return For(typeof(T));
        }

        /// <summary>
        /// After Resolve this forwards to the real provider, so a logger asked for between Resolve
        /// and the replacement of this proxy in Log is not left queued.
        /// </summary>
        public ILogger For(string name)
        {
            lock (syncRoot)
            {
                if (provider != null) return provider.For(name);

                QueuedLogger logger;
                if (!loggers.TryGetValue(name, out logger))
                {
                    logger = new QueuedLogger();
                    loggers.Add(name, logger);
                }
                return logger;
            }
        }

        public void Resolve(ILoggerProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));

            lock (syncRoot)
            {
                this.provider = provider;
                foreach (var pair in loggers)
                {
                    var actual = provider.For(pair.Key);
                    // Set before the replay, so calls made meanwhile go straight to the real
                    // logger instead of into the queue being drained.
                    pair.Value.Resolve(actual);
                    Replay(pair.Value, actual);
                }
                loggers.Clear();
            }
        }

        private static void Replay(QueuedLogger logger, ILogger actual)
        {
            // The bag lists each thread's entries newest first; reversed, every thread's entries
            // run in the order that thread made them.
            var entries = logger.Queue.ToArray();
            logger.Queue.Clear();
            Array.Reverse(entries);
            foreach (var entry in entries)
            {
                entry(actual);
            }
        }
    }
}
