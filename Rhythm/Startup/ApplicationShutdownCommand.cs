/*
 * Declares the application shutdown command, whose Message is always "ApplicationShutdownEvent".
 */
using Rhythm.EventSourcing;
using System.Collections.Concurrent;

namespace Rhythm.Startup
{
    public class ApplicationShutdownCommand : Command<object, object>
    {
        public override string Message => "ApplicationShutdownEvent";
    }
}
