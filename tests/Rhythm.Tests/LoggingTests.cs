using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Rhythm.Logging;
using Xunit;

namespace Rhythm.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void MessagesLoggedBeforeAndAfterTheNLogProviderIsReadyReachTheLogFile()
        {
            var root = Path.Combine(Path.GetTempPath(), "rhythm-logging-" + Guid.NewGuid().ToString("N"));
            var configFolder = Directory.CreateDirectory(Path.Combine(root, "App_Data", "config", "NLog")).FullName;
            File.Copy(FindShippedConfig(), Path.Combine(configFolder, "NLog.master.config"));
            AppDomainEx.CurrentDomain = new AppDomainEx { BaseDirectory = root };

            // Log.Initialize awaits the NLog set-up; its continuation (resolve and replay) is held
            // here until RunPosted, so the first message surely goes through the queue.
            var previous = SynchronizationContext.Current;
            var held = new HeldContext();
            SynchronizationContext.SetSynchronizationContext(held);
            try { Log.Initialize(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }

            Assert.IsType<PreInitedLoggerProviderProxy>(Log.Provider);
            Log.For<LoggingTests>().Info("queued before NLog is ready");
            held.RunPosted();
            Assert.IsType<Rhythm.Logging.NLog.LoggerProvider>(Log.Provider);
            var logger = Log.For<LoggingTests>();
            logger.Info("written after NLog is ready");
            logger.Flush();

            var text = "";
            foreach (var file in Directory.GetFiles(Path.Combine(root, "App_Data", "logs")))
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                    text += reader.ReadToEnd();
            }
            var queued = text.IndexOf("INFO Rhythm.Tests.LoggingTests queued before NLog is ready", StringComparison.Ordinal);
            Assert.True(queued >= 0, text);
            Assert.True(text.IndexOf("written after NLog is ready", StringComparison.Ordinal) > queued, text);
        }

        private static string FindShippedConfig()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, "001_RhythmAppWeb", "App_Data", "config", "NLog", "NLog.master.config");
                if (File.Exists(file)) return file;
            }
            throw new FileNotFoundException("001_RhythmAppWeb/App_Data/config/NLog/NLog.master.config");
        }

        private sealed class HeldContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                posted.Add(() => callback(state));
            }

            public void RunPosted()
            {
                Assert.True(posted.TryTake(out var action, TimeSpan.FromSeconds(30)), "Log.Initialize never continued");
                action();
            }
        }
    }
}
