/*
 * Checks that logging reaches the log files under the host's App_Data/logs. Messages logged before
 * the NLog provider takes over are queued and then written ahead of later ones. The program's
 * unhandled-exception handler also writes the exception there. The class joins the "Global state"
 * collection because Log is static and shared with the running host.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using Rhythm.Logging;
using Xunit;

namespace Rhythm.Tests
{
    [Collection("Global state")]
    public class LoggingTests
    {
        private readonly AppHost host;

        public LoggingTests(AppHost host)
        {
            this.host = host;
        }

        [Fact]
        public void MessagesLoggedWhileNLogStartsAreReplayedToTheLogFile()
        {
            // A fresh id lets the assertions find this test's lines among all others in the shared
            // log files.
            var id = Guid.NewGuid().ToString("N");
            // Log.Initialize awaits the NLog set-up; its continuation (resolve and replay) is held
            // here until RunPosted, so the first message surely goes through the queue.
            var previous = SynchronizationContext.Current;
            var held = new HeldContext();
            SynchronizationContext.SetSynchronizationContext(held);
            try
            {
                Log.Initialize();
            }
            finally
            {
                // Restored in finally so that nothing else on this thread posts to the held
                // context.
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // Until RunPosted, the pre-init proxy is the provider, so the next message goes to its
            // queue.
            Assert.IsType<PreInitedLoggerProviderProxy>(Log.Provider);
            Log.For<LoggingTests>().Info("queued " + id);
            // Waits for the held continuation, then runs it on this thread, which swaps in the
            // NLog provider and replays the queue.
            held.RunPosted();
            Assert.IsType<Rhythm.Logging.NLog.LoggerProvider>(Log.Provider);
            var logger = Log.For<LoggingTests>();
            logger.Info("written " + id);
            logger.Flush();

            var text = ReadLog();
            var queued = text.IndexOf("INFO Rhythm.Tests.LoggingTests queued " + id, StringComparison.Ordinal);
            Assert.True(queued >= 0, text);
            // The written line must come after the queued one, which shows the replay ran before
            // new messages and kept their order.
            Assert.True(text.IndexOf("written " + id, StringComparison.Ordinal) > queued, text);
        }

        [Fact]
        public void UnhandledExceptionsReachTheLogFile()
        {
            var id = Guid.NewGuid().ToString("N");
            // The private static handler is found by reflection and called directly with a
            // non-terminating exception, so no real unhandled exception ends the process.
            var handler = typeof(App.Web.Program).GetMethod("UnhandledException", BindingFlags.NonPublic | BindingFlags.Static);
            handler.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new InvalidOperationException("unhandled " + id), false) });
            Log.For<LoggingTests>().Flush();

            Assert.Contains("System.InvalidOperationException,IsTerminating:False,unhandled " + id, ReadLog());
        }

        private string ReadLog()
        {
            var text = "";
            foreach (var file in Directory.GetFiles(Path.Combine(host.ContentRoot, "App_Data", "logs")))
            {
                // FileShare.ReadWrite | Delete allows reading while NLog still holds the file open
                // for writing.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    text += reader.ReadToEnd();
                }
            }
            return text;
        }

        private sealed class HeldContext : SynchronizationContext
        {
            /// <summary>
            /// A blocking collection lets RunPosted wait, with a timeout, for a Post made from
            /// another thread.
            /// </summary>
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                posted.Add(() => callback(state));
            }

            public void RunPosted()
            {
                // Takes and runs just one posted action; the test needs only the single
                // continuation of Log.Initialize.
                Assert.True(posted.TryTake(out var action, TimeSpan.FromSeconds(30)), "Log.Initialize never continued");
                action();
            }
        }
    }
}
