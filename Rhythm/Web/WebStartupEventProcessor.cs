/*
 * Sets up the web layer at startup. MvcConfigStartupCommandProcessor configures
 * AjaxJsonSerializer. ControllerStartupEventProcessor runs when ServiceManager initialization
 * ends: it creates the ControllerManager, registers the controllers from the core assembly and
 * every module, and hands the manager to MVC and to the module router.
 */
using Newtonsoft.Json;
using NHibernate.Context;
using Rhythm.Configuration;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Rhythm.Depedency;
using Rhythm.ErrorHandling;
using Rhythm.IO;
using Rhythm.Modular;
using Rhythm.Reflection;
using Rhythm.Startup;
using Rhythm.Threading;
using Rhythm.Transaction;
using System.Collections.Concurrent;
using System.Linq;
using System.IO.Compression;

namespace Rhythm.Web
{
	public static class MvcConfigStartupCommandProcessor
	{
		public static void OnBegin(ApplicationStartupCommand command, IoC depedency)
		{
			// Output is unindented, reference loops are skipped instead of raising an error, and
			// NHibernateContractResolver decides how objects are serialized.
			AjaxJsonSerializer.Initialize(Formatting.None, new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				ContractResolver = new NHibernateContractResolver()
			});
		}
	}

    public static class ControllerStartupEventProcessor
    {
        public static void On(End<InitComponent<ServiceManager>> @event)
        {
            var exceptionController = ControllerLayerExceptionController.Instance;
            using (@event.Event.Context.BeginInit(exceptionController, @event.Event.DependencyManager))
            {

            }

            // Takes ITransactionFactory and the container from IoC.Default, so both must be
            // registered there before this event fires.
            var controllerManager = new ControllerManager(
                         exceptionController,
                         IoC
                             .Default.Resolve<ITransactionFactory>()
                             , IoC.Default.Container
            );

            ControllerManager.Default = controllerManager;

            IoC.Default.Register<ControllerManager>(controllerManager);

            // Controller registration and the MVC feature provider both happen inside the
            // manager's init scope.
            using (@event.Event.Context.BeginInit(controllerManager, @event.Event.DependencyManager))
            {
                // The controllers of this assembly and of every module, registered in the
                // container and cached by name for ModuleControllerFactory and MVC.
                controllerManager.RegisterFromAssembly(ModuleManager.Modules.Select(m => m.EntryAssembly).Prepend(typeof(ControllerManager).Assembly).ToList());
                @event.Event.Input.MvcBuilder.PartManager.FeatureProviders.Add(new ModuleControllerFeatureProvider(controllerManager));
            }

            // Set after the init scope closes, once every controller assembly has been registered.
            ModuleRouter.controllerFactory = new ModuleControllerFactory(controllerManager);
        }
    }
}
