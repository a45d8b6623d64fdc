/*
 * Declares the pre-startup command, a Command over StartupArgument and object that passes its
 * IContext to the base.
 */
using Rhythm.EventSourcing;
using System.Diagnostics;

namespace Rhythm.Startup
{
    public class ApplicationPreStartupCommand : Command<StartupArgument, object>
    {
        [DebuggerStepThrough]
        public ApplicationPreStartupCommand(IContext context) : base(context)
        {
        }
    }
}
