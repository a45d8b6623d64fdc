/*
 * Defines the startup command that RaiseStartup dispatches with the StartupArgument as Input. Its
 * processor's OnBegin starts the data components before the business services and passes the
 * argument only to the business step.
 */
using System.Diagnostics;
using Rhythm.Business;
using Rhythm.Data;
using Rhythm.Depedency;
using Rhythm.Collections;
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;
using Rhythm.EventSourcing;
using Rhythm.Reflection;
using Rhythm.Startup;

namespace Rhythm.Startup
{
    public class ApplicationStartupCommand : Command<StartupArgument,object>
    {
		[DebuggerStepThrough]
        public ApplicationStartupCommand(IContext context) : base(context)
		{
		}
	}

	public class AppStartupCommandProcessor
	{
		public static void OnBegin(ApplicationStartupCommand command, IoC defaultDepency)
		{
			var wc = command.Context;
            DataStartupEventProcessor.StartupData(wc, defaultDepency);
            ServiceStartupEventProcessor.StartupBusiness(wc, defaultDepency, command.Input);
		}
    }

}
