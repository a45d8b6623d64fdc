/*
 * Connects the application's logger interface to NLog: each logger comes from NLog's LogManager by
 * name and is wrapped in a proxy. InitializeAsync runs Configure on a background task. Configure
 * loads the XML config named by an app setting, or the default under App_Data/config/NLog, and
 * installs it globally. SetLogCallsite moves an event's caller info past the wrapper frames.
 */
using Rhythm;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Rhythm.Logging.NLog
{
    public class LoggerProvider : ILoggerProvider
    {
        public Task InitializeAsync()
        {
            // Await this before relying on the XML config, because LogManager.Configuration is set
            // only when Configure finishes.
            return Task.Factory.StartNew(Configure);
        }
        public ILogger For(Type type)
        {
            return new NLogLoggerProxy(global::NLog.LogManager.GetLogger(type.FullName));
        }
        public ILogger For<T>()
        {
            return new NLogLoggerProxy(global::NLog.LogManager.GetLogger(TypeTable<T>.Type.FullName));
        }
        public ILogger For(string name)
        {
            return new NLogLoggerProxy(global::NLog.LogManager.GetLogger(name));
        }
        protected virtual void Configure()
        {
            // A bad or missing config file then throws, and the error surfaces through the task
            // returned by InitializeAsync.
            global::NLog.LogManager.ThrowConfigExceptions = true;
            var configuration = new global::NLog.Config.XmlLoggingConfiguration(GetConfigFile());
            // NLog's ${basedir} is the binary folder; the config reaches the content root's
            // App_Data as ${var:appData}.
            configuration.Variables["appData"] = Path.Combine(AppDomainEx.CurrentDomain.BaseDirectory, "App_Data");
            global::NLog.LogManager.Configuration = configuration;
        }
        public static void SetLogCallsite(global::NLog.LogEventInfo logEvent)
        {
            var stackTrace = logEvent.StackTrace;
            if (stackTrace == null) { return; }
            var wtype = typeof(NLogLoggerProxy);

            if (logEvent.Properties != null && logEvent.Properties.TryGetValue("wrapperType", out var swtype))
            {
                wtype = (Type)swtype;
            }

            // first holds the index of the latest wrapper frame seen; the next non-wrapper frame
            // after it is taken as the caller.
            int first = -1;
            for (var i = 0; i < stackTrace.FrameCount; i++)
            {
                var f = logEvent.StackTrace.GetFrame(i);
                var m = f.GetMethod();
                var type = m.DeclaringType;

                // A frame matches on the exact wrapper type, or on a constructed generic with the
                // same definition, e.g. wrapper Foo<int> matches a frame from Foo<string>.
                if (wtype == type || (type.IsConstructedGenericType && wtype.IsGenericType && wtype.GetGenericTypeDefinition() == type.GetGenericTypeDefinition()))
                {
                    first = i;
                    continue;
                }
                if (first > -1)
                {
                    // If no wrapper frame is found, the event's caller info stays unchanged.
                    Set(logEvent, i);
                    break;
                }
                
            }

            void Set(global::NLog.LogEventInfo logEventInfo, int frameIndex)
            {
                var frame = logEventInfo.StackTrace.GetFrame(frameIndex);
                var method = frame.GetMethod();
                logEventInfo.SetCallerInfo(method.DeclaringType.FullName, method.Name, frame.GetFileName(), frame.GetFileLineNumber());
                logEventInfo.SetStackTrace(logEventInfo.StackTrace, frameIndex);
            }
        }

        protected virtual string GetConfigFile()
        {
            return GetFilePath("rhythm.logging.salve.NLog.config", "NLog.master.config");
        }

        protected string GetFilePath(string setting, string defaultFile)
        {
            var configFolder = Path.Combine(AppDomainEx.CurrentDomain.BaseDirectory, "App_Data/config/NLog");
            var value = System.Configuration.ConfigurationManager.AppSettings[setting];

            // With setting "x.config", the result is App_Data/config/NLog/x.config; a rooted value
            // is used as is; an empty or absent setting gives NLog.master.config.
            return !string.IsNullOrEmpty(value) ? !Path.IsPathRooted(value) ? Path.Combine(configFolder, value) : value : Path.Combine(configFolder, defaultFile);
        }
    }
}
