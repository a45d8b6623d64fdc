using Exceptionless;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using NLog;
using NLog.Targets;
using Rhythm.Logging.NLog;
using Rhythm.Startup;
using System;
using System.Diagnostics;

namespace Rhythm.App.Web
{
    public class Startup : Rhythm.Startup.StartupBase
    {
        public Startup(IConfiguration configuration, IWebHostEnvironment environment)
            : base(configuration, environment)
        {
        }

        /// <summary>
        /// Sets the Callsite of the log event. Should be set within a NLog layout renderer when the default
        /// stack walking of ${callsite} fails. This is usually the case with async/await and TPL.
        /// Has to be called in every frame before the logging frames.
        /// </summary>
        public static void SetLogCallsite(LogEventInfo logEvent)
        {
            // Points caller info and the event's stack trace at frame m, so callsite renderers
            // start from that frame.
            void Set(LogEventInfo logEventInfo, int m)
            {
                var stackFrame = logEvent.StackTrace.GetFrame(m);
                var method = stackFrame.GetMethod();
                var type = method.DeclaringType;

                logEvent.SetCallerInfo(type.Name, method.Name, stackFrame.GetFileName(), stackFrame.GetFileLineNumber());

                // hack, change stacktrace to use the provided method/type as starting point
                // stacktrace will then be used to display the callsite
                // see: https://github.com/NLog/NLog/blob/master/src/NLog/Layouts/CallSiteLayoutRenderer.cs
                logEvent.SetStackTrace(logEvent.StackTrace, m);
            }

            var st = logEvent.StackTrace;
            // Events logged without a captured stack trace keep their callsite unchanged.
            if (st == null)
            {
                return;
            }

            var baseType = typeof(NLogLoggerProxy);
            Type wrapperType;

            // A "wrapperType" property lets the logging call name its own wrapper type; the value
            // must be a Type or the cast throws.
            if (logEvent.Properties != null && logEvent.Properties.TryGetValue("wrapperType", out var o))
            {
                wrapperType = (Type)o;
            }
            else
            {
                wrapperType = typeof(NLogLoggerProxy);
            }

            // Holds the index of the last logging wrapper frame seen; the first typed frame after
            // a run of wrapper frames is taken as the caller.
            var found = -1;
            for (var i = 0; i < st.FrameCount; i++)
            {
                var stackFrame = logEvent.StackTrace.GetFrame(i);
                var method = stackFrame.GetMethod();
                var type = method.DeclaringType;

                // Frames without a declaring type are skipped without ending the wrapper run.
                if (type == null)
                {
                    continue;
                }

                if (wrapperType == type || (type.IsConstructedGenericType && wrapperType.IsGenericType && wrapperType.GetGenericTypeDefinition() == type.GetGenericTypeDefinition()))
                {
                    found = i;
                    continue;
                }

                if (type == baseType)
                {
                    found = i;
                    continue;
                }

                // If no wrapper frame is ever found, the event is left unchanged.
                if (found > -1)
                {
                    Set(logEvent, i);
                    return;
                }
            }
        }

        protected override void OnConfigure(IApplicationBuilder app)
        {
            // Static files come first, so those requests are answered before the later middleware
            // runs.
            app.UseStaticFiles();
            if (Environment.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseExceptionless(Configuration);
            // The Exceptionless queue is kept in memory, so events not yet sent are lost when the
            // process exits.
            ExceptionlessClient.Default.Configuration.UseInMemoryStorage();

            // The base pipeline is added after the error handling middleware, so its errors pass
            // through them.
            base.OnConfigure(app);
        }
    }
}
