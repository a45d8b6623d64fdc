/*
 * Checks that a module built from the source below is copied to Storage/Dependency, loaded, and
 * has its processors called. The startup command handler should run once at startup, and the
 * dependency change handler should run after the module's bin output is rebuilt. Both tests take
 * the shared AppHost through the constructor. They sit in the "Global state" collection, so xUnit
 * runs them one at a time with the other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Rhythm.IO;
using Xunit;

namespace Rhythm.Tests
{
    public static class ProbeModuleSource
    {
        public const string Name = "ProbeModule";

        /// <summary>
        /// Source of the module the host builds; StartupCount and Changes are static counters that
        /// the tests read back by reflection.
        /// </summary>
        public const string Source = @"
using Rhythm;
using Rhythm.Startup;
using System.Threading;
namespace ProbeModule
{
    public static class ProbeStartupCommandProcessor
    {
        public static int StartupCount;

        public static void OnDone(ApplicationStartupCommand command)
        {
            StartupCount++;
        }
    }

    public static class ProbeDependencyEventProcessor
    {
        public static int Changes;

        public static void On(DependenyFileSystemChangeEvent e)
        {
            Interlocked.Increment(ref Changes);
        }
    }
}";
    }

    [Collection("Global state")]
    public class StartupTests
    {
        private readonly AppHost host;

        public StartupTests(AppHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ModuleIsCopiedLoadedAndItsProcessorReceivesTheStartupCommand()
        {
            Assert.True(File.Exists(Path.Combine(host.ContentRoot, "Storage", "Dependency", "ProbeModule.dll")));
            var processor = AppHost.ModuleType("ProbeModule", "ProbeModule.ProbeStartupCommandProcessor");
            // The count must be exactly 1; a second delivery of the startup command would leave it
            // at 2.
            Assert.Equal(1, (int)processor.GetField("StartupCount").GetValue(null));
        }

        [Fact]
        public void ReplacedModuleFileIsCopiedAgainAndPublishesTheChange()
        {
            var bin = Path.Combine(host.ContentRoot, "Modules", "ProbeModule", "bin");
            var copy = Path.Combine(host.ContentRoot, "Storage", "Dependency", "ProbeModule.dll");
            var changes = AppHost.ModuleType("ProbeModule", "ProbeModule.ProbeDependencyEventProcessor").GetField("Changes");

            // Rebuilds the module into its bin folder with changed code, so the new DLL's MD5
            // differs from the copy already in Storage.
            AppHost.BuildModule("ProbeModule", ProbeModuleSource.Source.Replace("StartupCount++", "StartupCount += 2"), bin);
            var expected = FileUtility.GetMD5Code(Path.Combine(bin, "ProbeModule.dll"));

            // The copy and the change event may lag behind the build. The loop therefore polls
            // every 100 ms for up to 10 seconds, until the copy's hash matches the new build and
            // at least one change has been counted.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline && (SafeMD5(copy) != expected || (int)changes.GetValue(null) == 0))
            {
                Thread.Sleep(100);
            }
            Assert.Equal(expected, SafeMD5(copy));
            Assert.True((int)changes.GetValue(null) > 0);
        }

        /// <summary>
        /// Returns null while the copy cannot be read, for example while it is missing or being
        /// rewritten, so polling continues instead of throwing.
        /// </summary>
        private static string SafeMD5(string path)
        {
            try
            {
                return FileUtility.GetMD5Code(path);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
