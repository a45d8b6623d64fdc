/*
 * Runs the real web program once for the whole test run, on a free loopback port, with a throwaway
 * content root. It copies the repository's App_Data config into a fresh temp folder and compiles
 * every *ModuleSource class in the test assembly into a module DLL under Modules/<Name>/bin. Only
 * then does it build and start the host, so the modules are on disk before the program loads.
 * xUnit makes a single instance through GlobalStateCollection, and every class in the "Global
 * state" collection shares it, its files and its port. Tests call the app through Url and Get, and
 * Dispose stops the host and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.AspNetCore.Hosting;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// Builds the test modules into a content root of its own and starts the real program on a
    /// loopback port, once for all tests (the program starts once per process).
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public AppHost()
        {
            // The "N" format gives 32 hex digits with no dashes, so each run gets its own folder
            // and no earlier leftovers.
            ContentRoot = Path.Combine(Path.GetTempPath(), "rhythm-test-" + Guid.NewGuid().ToString("N"));
            // The config must be copied before the lines below, because the reports.config copy is
            // made from this copy of master.config.
            CopyDirectory(Path.Combine(RepositoryRoot, "Rhythm.App.Web", "App_Data", "config"), Path.Combine(ContentRoot, "App_Data", "config"));
            // Each class named *ModuleSource holds a module: its Name, its C# Source and, optionally,
            // Files to put in its folder.
            foreach (var type in typeof(AppHost).Assembly.GetTypes().Where(t => t.Name.EndsWith("ModuleSource", StringComparison.Ordinal)))
            {
                // Consts are static fields, so GetValue(null) reads them. Every *ModuleSource type
                // needs public Name and Source fields, because a missing field makes GetField
                // return null and this line throws.
                var name = (string)type.GetField("Name").GetValue(null);
                var moduleDirectory = Path.Combine(ContentRoot, "Modules", name);
                // The module assembly is written as Modules/<Name>/bin/<Name>.dll.
                BuildModule(name, (string)type.GetField("Source").GetValue(null), Path.Combine(moduleDirectory, "bin"));
                // Files is optional: the null-conditional skips a type without the field, and the
                // pattern skips a value that is not a Dictionary<string, string>.
                if (type.GetField("Files")?.GetValue(null) is Dictionary<string, string> files)
                {
                    foreach (var file in files)
                    {
                        // Keys are paths relative to the module folder, so their parent folders
                        // are created first.
                        var path = Path.Combine(moduleDirectory, file.Key);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllText(path, file.Value);
                    }
                }
            }
            Directory.CreateDirectory(Path.Combine(ContentRoot, "App_Data", "config", "database", "sub"));
            // File.Copy without overwrite throws if the target exists, which cannot happen in the
            // fresh folder.
            File.Copy(Path.Combine(ContentRoot, "App_Data", "config", "database", "master.config"),
                Path.Combine(ContentRoot, "App_Data", "config", "database", "sub", "reports.config"));

            Port = FreePort();
            // These command-line values bind the server to loopback on Port and point the app's
            // content and App_Data at the temp folder. That is where the tests later read the log
            // files.
            Host = App.Web.Program.CreateWebHostBuilder(new[]
            {
                "--server.urls", "http://127.0.0.1:" + Port,
                "--contentRoot", ContentRoot,
                "--AppData.BaseDirectory", Path.Combine(ContentRoot, "App_Data")
            }).Build();
            // Start returns once the server is listening, so the first test can send requests at
            // once.
            Host.Start();
        }

        public static string RepositoryRoot
        {
            get
            {
                // Walks up from the test output folder, one parent at a time, until a folder holds
                // Rhythm.sln. Reaching the drive root without finding it throws.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Rhythm.sln")))
                {
                    dir = dir.Parent;
                }
                return dir?.FullName ?? throw new InvalidOperationException("Rhythm.sln not found");
            }
        }

        public string ContentRoot { get; }

        public int Port { get; }

        public IWebHost Host { get; }

        public string Url(string path) => "http://127.0.0.1:" + Port + path;

        /// <summary>
        /// One static client serves every Get call of all tests.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The body of a GET of the path, which must succeed.
        /// </summary>
        public string Get(string path)
        {
            var response = client.GetAsync(Url(path)).Result;
            // The body is read before the assertion so that a failing status shows the server's
            // answer as the message.
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, body);
            return body;
        }

        /// <summary>
        /// A type of a loaded module.
        /// </summary>
        public static Type ModuleType(string module, string typeName)
        {
            // Single throws when no module, or more than one, has that name. The throwOnError flag
            // makes a missing type throw, and typeName must include the namespace.
            return Rhythm.Modular.ModuleManager.Modules.Single(m => m.Name == module).EntryAssembly.GetType(typeName, true);
        }

        /// <summary>
        /// Compiles C# source into the assembly Name.dll against the loaded Rhythm assemblies.
        /// </summary>
        public static void BuildModule(string name, string source, string binDirectory)
        {
            Directory.CreateDirectory(binDirectory);
            // References are drawn from three sources: the platform assemblies, the loaded
            // assemblies that have a file, and the DLLs beside the tests. GroupBy file name keeps
            // the first path per name, so a DLL such as System.Runtime.dll listed by two sources
            // is referenced once, using the platform path.
            var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
                .Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location.Length > 0).Select(a => a.Location))
                .Concat(Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                .GroupBy(Path.GetFileName).Select(g => MetadataReference.CreateFromFile(g.First()));
            var compilation = CSharpCompilation.Create(name, new[] { CSharpSyntaxTree.ParseText(source) }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var result = compilation.Emit(Path.Combine(binDirectory, name + ".dll"));
            if (!result.Success)
            {
                // Only errors fail the build; warnings are dropped from the message.
                throw new InvalidOperationException(string.Join("\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is read back and released so the host
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void CopyDirectory(string source, string target)
        {
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Files keep their path relative to the source, and existing files are
                // overwritten.
                var dest = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(file, dest, true);
            }
        }

        public void Dispose()
        {
            // The host is stopped and waited for before disposing, so its files are released
            // before the delete.
            Host.StopAsync().GetAwaiter().GetResult();
            Host.Dispose();
            try
            {
                // An IOException leaves the folder behind instead of failing the test run's
                // teardown.
                Directory.Delete(ContentRoot, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Marks the fixture that every "Global state" test class shares; its tests run one at a time.
    /// </summary>
    [CollectionDefinition("Global state")]
    public class GlobalStateCollection : ICollectionFixture<AppHost>
    {
    }
}
