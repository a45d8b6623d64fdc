using System;
using System.IO;
using System.Reflection;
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
        public void LoggedMessagesAndUnhandledExceptionsReachTheLogFile()
        {
            var id = Guid.NewGuid().ToString("N");
            var logger = Log.For<LoggingTests>();
            logger.Info("logged through Log.For " + id);
            var handler = typeof(App.Web.Program).GetMethod("UnhandledException", BindingFlags.NonPublic | BindingFlags.Static);
            handler.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new InvalidOperationException("unhandled " + id), false) });
            logger.Flush();

            var text = "";
            foreach (var file in Directory.GetFiles(Path.Combine(host.ContentRoot, "App_Data", "logs")))
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    text += reader.ReadToEnd();
                }
            }
            Assert.Contains("INFO Rhythm.Tests.LoggingTests logged through Log.For " + id, text);
            Assert.Contains("System.InvalidOperationException,IsTerminating:False,unhandled " + id, text);
        }
    }
}
