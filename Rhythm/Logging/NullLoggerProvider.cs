using System;
using System.Threading.Tasks;

namespace Rhythm.Logging
{
    /// <summary>
    /// The last resort of Log: every logger it hands out discards its calls.
    /// </summary>
    public class NullLoggerProvider : ILoggerProvider
    {
        public Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public ILogger For(Type type)
        {
            return new NullLogger();
        }

        public ILogger For(string name)
        {
            return new NullLogger();
        }

        public ILogger For<T>()
        {
            return new NullLogger();
        }
    }
}
