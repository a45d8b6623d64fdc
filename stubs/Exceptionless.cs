// Stand-in for the Exceptionless client (error reporting service), which no package registry
// serves here. It contacts no server: an unhandled request exception is kept in an in-memory
// queue, written to the Rhythm log and rethrown.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Rhythm.Logging;

namespace Exceptionless
{
    public class ExceptionlessConfiguration
    {
        public bool InMemoryStorage { get; private set; }

        /// <summary>
        /// This only sets a flag; the Exceptionless method switches the client's storage to an
        /// in-memory one.
        /// </summary>
        public ExceptionlessConfiguration UseInMemoryStorage()
        {
            InMemoryStorage = true;
            return this;
        }
    }

    public class ExceptionlessClient
    {
        public static ExceptionlessClient Default { get; } = new ExceptionlessClient();

        public ExceptionlessConfiguration Configuration { get; } = new ExceptionlessConfiguration();

        public ConcurrentQueue<Exception> Queue { get; } = new ConcurrentQueue<Exception>();

        public void SubmitException(Exception exception)
        {
            Queue.Enqueue(exception);
            Log.For<ExceptionlessClient>().Error("Exceptionless: unhandled exception " + exception.GetType().FullName + ": " + exception.Message, exception);
        }
    }

    public static class ExceptionlessExtensions
    {
        /// <summary>
        /// The configuration argument is ignored here, whereas Exceptionless reads client settings
        /// such as the API key from it.
        /// </summary>
        public static IApplicationBuilder UseExceptionless(this IApplicationBuilder app, IConfiguration configuration)
        {
            var client = ExceptionlessClient.Default;
            return app.Use(async (HttpContext context, Func<Task> next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception ex)
                {
                    client.SubmitException(ex);
                    throw;
                }
            });
        }
    }
}
