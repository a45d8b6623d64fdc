/*
 * Connects this assembly to application startup. Each static On handler takes the Begin or End
 * event of one component's registration or initialization. The database-mapping and repository
 * registrations add this assembly, and the repository End handler registers the setting and
 * key-object storage managers. The service manager registers types from the assembly inside an
 * init scope, the access-control manager receives User CRUD operations, and the console gains a
 * localization reload button.
 */
using Newtonsoft.Json;
using Rhythm.Configuration;
using Rhythm.Console;
using Rhythm.Data;
using Rhythm.Data.KeyValue;
using Rhythm.EventSourcing;
using Rhythm.Globalization;
using Rhythm.Security;
using Rhythm.Security.AccessControl;
using Rhythm.Startup;

namespace Rhythm.Foundation
{
    public class StartupEventProcessor
    {
        /// <summary>
        /// The assembly that contains this code; the registration handlers below add types from it.
        /// </summary>
        static readonly System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<FluentNHibernate.Cfg.MappingConfiguration>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);

            // Adds SystemTypeSimpleJsonConverter to the default JSON converters and initializes
            // AjaxJsonSerializer with unindented output and the Javascript settings, as part of
            // database mapping registration.
            JsonUtility.Converters.Defaults.Add(new SystemTypeSimpleJsonConverter());
            AjaxJsonSerializer.Initialize(Formatting.None, JsonUtility.Settings.Javascript);
        }

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }
        public static void On(End<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event,
            IContext context, IoC depedency, SettingRepository repository)
        {
            // Runs at the End of repository registration, after the Begin handler has added the
            // assembly. It maps ISettingManager and IKeyObjectStorageManager to their
            // implementations in the database's dependency manager.
            @event.Event.Registration.All().Run(x =>
            {
                //注册系统配置
                x.Database.DependencyManager.Register<ISettingManager, SettingManager>();
                x.Database.DependencyManager.Register<IKeyObjectStorageManager, KeyObjectStorageManager>();
            });
        }

        public static void On(Begin<InitComponent<ServiceManager>> @event)
        {
            var dependencyManager = @event.Event.DependencyManager;
            // Types are registered inside an init scope opened with a new StartupEventProcessor
            // and the event's dependency manager. Disposing the scope closes it once registration
            // finishes.
            using (@event.Event.GetContext().BeginInit(new StartupEventProcessor(), dependencyManager))
            {
                @event.Event.Component.RegisterFromAssembly(assembly);
            }
        }

        public static void On(End<InitComponent<StartupEventProcessor>> @event)
        {

        }

        public static void On(Begin<InitComponent<AccessControlManager<FeatureAuthorization>>> @event)
        {
            var manager = @event.Event.Component;
            // Declares create, update, read and delete operations on User so that feature
            // authorization can check them.
            manager.RegisterOperation(new Create<User>());
            manager.RegisterOperation(new Update<User>());
            manager.RegisterOperation(new Read<User>());
            manager.RegisterOperation(new Delete<User>());
        }

        public static void On(Begin<InitComponent<ConsoleManager>> @event)
        {
            @event.Event.Component.Buttons.Add(new ConsoleButton("重新加载本地化语言", () =>
            {
                // Blocks on the asynchronous reload, so the button action returns only after the
                // localization manager has been reinitialized.
                var manager = IoC.Default.Resolve<LocalizationManager>();
                LocalizationStartup.InitializeAsync(WorkContext.Current, manager).Wait();
            }));
        }
    }
}
