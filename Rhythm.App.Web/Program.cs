/*
 * Starts the web host by turning the command-line arguments into configuration, then choosing the
 * listening URL and the app-data directory from it and building a host that uses Startup. The
 * unhandled-exception handler is attached before the host is built, so failures while building or
 * running are logged too.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Rhythm.Logging;
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using Mnlab.TianZen.DataSource;

namespace Rhythm.App.Web
{
    public class Program
    {
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
            var webHostBuilder = CreateWebHostBuilder(args);
            webHostBuilder.Build().Run();
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Any exception thrown while logging is swallowed, so the handler itself never throws.
            try
            {
                var o = e.ExceptionObject;
                var log = Log.For<Program>();

                var n = 12;

                // Writes the same entry n times, each tagged with its index i.
                for (int i = 0; i < n; i++)
                {
                    if (e.ExceptionObject is Exception exception)
                    {
                        log.Error($"[${i}] AppDomian UnhandledException:{exception.GetType().FullName},IsTerminating:{e.IsTerminating},{exception.Message}", exception);
                    }
                    else
                    {
                        log.Error($"[${i}] AppDomian UnhandledException:{o.GetType().FullName},IsTerminating:{e.IsTerminating},{o?.ToString()}");
                    }
                }



            }
            catch (Exception)
            {
                //ignore!
            }

        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            var configuration = GetConfigurationFromArgs(args);

            var port = configuration.GetValue<int?>("port") ?? ( Runtime.IsUnitTest ? 6000 : 5000 );
            var url = configuration.GetValue<string>("server.urls") ?? $"http://*:{port}";

            string dataFilePath = configuration.GetValue<string>("AppData.BaseDirectory");
            // Sets a static on DatabaseUtility; it is null when the argument is absent.
            DatabaseUtility.AppDataBaseDirectory = dataFilePath;

            return WebHost.CreateDefaultBuilder(args)
                          .UseConfiguration(configuration)
                          .UseUrls(url)
                          .UseStartup<Startup>();
        }

        public static IConfigurationRoot GetConfigurationFromArgs(string[] args)
        {
            var builder = new ConfigurationBuilder();
            // Null args are treated as an empty array, so an empty configuration is still built.
            return builder.AddCommandLine(args ?? new string[0]).Build();
        }
    }
}
