/*
 * Reads the master NHibernate configuration and every *.config file in the sub folder into a map
 * of named DatabaseInstance objects, then brings each database up in fixed stages. Each stage
 * builds one component per database through ComponentAggregateRegistrationUtility and registers it
 * with the context, in this order: configurations, fluent mappings, session factories (built in
 * parallel), transaction factories, repository managers, query provider managers and query
 * managers. Later stages resolve what earlier ones registered in each database's
 * DependencyManager, so the order matters. StartupData is the entry point and blocks until every
 * stage finishes; the master database also supplies the unnamed ISession and the static Default
 * managers.
 */
using Castle.Core.Configuration;
using FluentNHibernate.Cfg;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Cfg.Loquacious;
using NHibernate.Context;
using NHibernate.Event;
using NHibernate.Linq;
using Rhythm.Context;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Rhythm.Depedency;
using Rhythm.Diagnostics.Trace;
using Rhythm.ErrorHandling;
using Rhythm.IO;
using Rhythm.Modular;
using Rhythm.Startup;
using Rhythm.Threading;
using Rhythm.Threading.Tasks;
using Rhythm.Transaction;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Rhythm.Data
{
	public static class DataStartupEventProcessor
	{
        /// <summary>
        /// Key of the master database in the map built by GetDatabaseMap.
        /// </summary>
        private const string MasterName = "master";
        /// <summary>
        /// File name used for the master configuration when the hibernateCfgFile app setting is
        /// empty.
        /// </summary>
        private const string MasterConfigurationFileName = "master.config";

        /// <summary>
        /// Builds the database map, registers a MultiDatabaseManager over it and waits
        /// synchronously for InitDatabases, so an exception from any stage surfaces here wrapped in
        /// an AggregateException.
        /// </summary>
        public static void StartupData(IContext context, IoC defaultDepency)
        {
            // NHibernate writes its own log through NLog.
            NHibernate.LoggerProvider.SetLoggersFactory(new Rhythm.Logging.NLog.NLogLoggerFactory());

            // Capacity hint passed to each aggregate registration: the module count, or 10 when
            // ModuleManager.Modules is null.
            var n = ModuleManager.Modules?.Count() ?? 10;

            var databaseMap = GetDatabaseMap(defaultDepency);

            // Registered in defaultDepency before any stage runs; the RepositoryManager stage
            // later resolves it through each database's DependencyManager.
            defaultDepency.Register(
                new MultiDatabaseManager
                {
                    Databases = databaseMap
                }
            );

            Task.WaitAll(InitDatabases(context, defaultDepency, n, databaseMap));
        }

        /// <summary>
        /// Runs the per-database stages in order. In each stage, CreateAggregateRegistration maps
        /// every DatabaseInstance to one component, and ExecuteRegistration registers the results
        /// and can run a callback for each registration.
        /// </summary>
        static async Task InitDatabases(IContext context, IoC defaultDepency, int capacity, Dictionary<string, DatabaseInstance> databaseMap)
        {
            var list = databaseMap.Values.ToList();
            var nhibernateConfigurationRegistrationAggregate = ComponentAggregateRegistrationUtility
              .CreateAggregateRegistration(
                (x) => x.Configuration
                , databaseMap
                , capacity
              );

            // Configurations are registered first because InitMapping applies fluent mappings onto
            // each database's Configuration, and the session factories are built from it
            // afterwards.
            context.ExecuteRegistration(nhibernateConfigurationRegistrationAggregate, defaultDepency);

            // Runs synchronously, so all mappings are applied to the configurations before any
            // session factory is built below.
            InitMapping(context, defaultDepency, capacity, databaseMap);

            // Builds each database's session factory on the thread pool via PartitionExecute and
            // waits for all of them; the loop then registers each database's lazy session factory
            // under the database name.
            foreach (var initDatabasedatabase in await Task.WhenAll(
                list.PartitionExecute((database, i, j) => Task.Run(() => InitDatabaseInstance(context, database)))).ConfigureAwait(false)
            )
            {
                var sessionLazyFactory = initDatabasedatabase.SessionLazyFactory;

                ContextDependencyManager
                .Default
                .Register<ISession>(
                    sessionLazyFactory,
                    initDatabasedatabase.Name
                );

                // Only a WorkContext exposes a ServiceProvider; other contexts get just the named
                // registration above.
                var workContext = context as WorkContext;

                if (workContext != null)
                {
                    workContext
                        .ServiceProvider.Add<ISession>(
                            sessionLazyFactory
                        );
                }
            }

            // Each registration becomes the default, so the last one answers an unnamed ISession;
            // the master's goes in again last, as the context's ISession is the master database's.
            ContextDependencyManager.Default.Register<ISession>(databaseMap[DatabaseInstance.MasterName].SessionLazyFactory);

            // Session factories exist only after InitDatabaseInstance has run, so this stage has
            // to stay below the loop.
            var sessionFactoryRegistrationAggregate = ComponentAggregateRegistrationUtility
            .CreateAggregateRegistration(
                (x) => x.SessionFactory
                , databaseMap
                , capacity
            );

            context.ExecuteRegistration(sessionFactoryRegistrationAggregate, defaultDepency);

            var transactionFactoryRegistrationAggregate = ComponentAggregateRegistrationUtility
                .CreateAggregateRegistration(
                    (x) => new TransactionFactory(x.SessionFactory)
                    , databaseMap
                    , capacity
                );

            // The callback stores each transaction factory on its DatabaseInstance and registers
            // it in that database's container twice, unnamed and under the database name; the
            // repository and query provider stages resolve ITransactionFactory from there.
            context.ExecuteRegistration(
                    transactionFactoryRegistrationAggregate
                    , defaultDepency
                    , registration =>
                    {
                        var transactionFactory = registration.Instance.Component;
                        var database = registration.Instance.Database;
                        database.TransactionFactory = transactionFactory;
                        database.DependencyManager.Register<ITransactionFactory>(transactionFactory);
                        database.DependencyManager.RegisterNamed(typeof(ITransactionFactory), database.Name, transactionFactory);
                    }
                );

            var dataErrorController = DataLayerExceptionController.Instance;

            // Opening and disposing the scope is all that happens here; no work runs inside it.
            using (context.BeginInit(dataErrorController, defaultDepency))
            {
            }

            // Each RepositoryManager resolves MultiDatabaseManager and ITransactionFactory from
            // its database's container, so this stage relies on the two registrations above.
            var repositoryManagerAggregate = ComponentAggregateRegistrationUtility
                .CreateAggregateRegistration
                (
                    x => new RepositoryManager
                    (
                        x.DependencyManager.Resolve<MultiDatabaseManager>(),
                        x,
                        dataErrorController,
                        x.DependencyManager.Resolve<ITransactionFactory>(),
                        x.DependencyManager.Container
                    )
                    , databaseMap
                    , capacity
                );

            // For each database, registers the repository types found in the database's
            // assemblies, ties the persistent classes to that repository, then adds the repository
            // manager to the database's container for the QueryManager stage.
            context.ExecuteRegistration(
                repositoryManagerAggregate
                , defaultDepency
                , registration =>
                {
                    var databaseComponent = registration.Instance;
                    var configuration = databaseComponent.Database.Configuration;
                    var sessionFactory = databaseComponent.Database.SessionFactory;
                    var repository = registration.Instance.Component;
                    var assemblies = registration.Assemblies;

                    List<FindedComponentTypeInfo> componentTypeInfos = null;

                    // With no assemblies, componentTypeInfos stays null and is passed on as null.
                    if (assemblies != null)
                    {
                        componentTypeInfos =
                        repository.RegisterFromAssembly(assemblies.ToArray());
                    }

                    NHibernateConfigurationUtility.RegisterPersistentClassRepositoryOf(
                        repository,
                        databaseComponent.Database,
                        componentTypeInfos
                    );

                    registration.Instance.Database.DependencyManager.Register(registration.Instance.Component);
                }
            );




            // An existing Default is kept; otherwise it is taken from defaultDepency, the
            // container the master DatabaseInstance was created with.
            if (RepositoryManager.Default == null)
            {
                RepositoryManager.Default = defaultDepency.Resolve<RepositoryManager>();
            }

            // Like the repository stage, this depends on ITransactionFactory already being in each
            // database's container.
            var xQueryProviderManagerAggregate = ComponentAggregateRegistrationUtility
                .CreateAggregateRegistration
                (
                    x => new XQueryProviderManager(
                        dataErrorController,
                        x.DependencyManager.Resolve<ITransactionFactory>(),
                        x.DependencyManager.Container
                    )
                    , databaseMap
                    , capacity
                );

            context.ExecuteRegistration(
                xQueryProviderManagerAggregate
                , defaultDepency
                , registration =>
                {
                    registration.Instance.Database.DependencyManager.Register(registration.Instance.Component);
                }
            );

            if (XQueryProviderManager.Default == null)
            {
                XQueryProviderManager.Default = defaultDepency.Resolve<XQueryProviderManager>();
            }

            // Resolves the RepositoryManager registered per database in the repository stage
            // callback, so this stage must run after that one.
            var queryManagerAggregate = ComponentAggregateRegistrationUtility
                .CreateAggregateRegistration
                (
                    (x) => new Linq.QueryManager(x.DependencyManager.Resolve<RepositoryManager>())
                    , databaseMap
                    , capacity
                );

            context.ExecuteRegistration(
                queryManagerAggregate
                , defaultDepency
                , registration =>
                {
                    registration.Instance.Database.DependencyManager.Register(registration.Instance.Component);
                }
            );

            if (Linq.QueryManager.Default == null)
            {
                Linq.QueryManager.Default = defaultDepency.Resolve<Linq.QueryManager>();
            }
        }

        /// <summary>
        /// Parallel counterpart of InitMapping. The function passed to ExecuteRegistration starts
        /// one Task.Run per registration result and returns the array of tasks without awaiting
        /// them.
        /// </summary>
        static Task<MappingConfiguration>[] InitMappingAsync(IContext context, IoC defaultDepency, int capacity, Dictionary<string, DatabaseInstance> databaseMap)
        {
            var mappingRegistrationAggregate = ComponentAggregateRegistrationUtility
           .CreateAggregateRegistration(
               (x) => new MappingConfiguration(),
               databaseMap,
               capacity
           );

            return context.ExecuteRegistration(mappingRegistrationAggregate, defaultDepency, null, x =>
            {
                var tasks = new Task<MappingConfiguration>[mappingRegistrationAggregate.Results.Count];

                for (var i = 0; i < tasks.Length; i++)
                {
                    // Declared inside the loop, so each lambda captures its own registration
                    // rather than the last one.
                    var registration = mappingRegistrationAggregate.Results.Values.ElementAt(i);

                    tasks[i] = Task.Run(
                        () =>
                        {
                            return InitMapping(registration);
                        }
                       );
                }

                return tasks;
            });
        }

        /// <summary>
        /// Applies the fluent mappings per database through the registration callback and returns
        /// the mapping components in the order of Instances.Values.
        /// </summary>
        static MappingConfiguration[] InitMapping(IContext context, IoC defaultDepency, int capacity, Dictionary<string, DatabaseInstance> databaseMap)
        {
            var mappingRegistrationAggregate = ComponentAggregateRegistrationUtility
                .CreateAggregateRegistration(
                    (x) => new MappingConfiguration(),
                    databaseMap,
                    capacity
                );

            context.ExecuteRegistration(mappingRegistrationAggregate, defaultDepency, (registration) =>
            {
                InitMapping(registration);
            });

            return mappingRegistrationAggregate.Instances.Values.Select(x => x.Component).ToArray();
        }

        /// <summary>
        /// Adds fluent mappings from every assembly attached to the registration and applies them
        /// to that database's Configuration; with no assemblies, the empty mapping is still
        /// applied.
        /// </summary>
        static MappingConfiguration InitMapping(RegistrationResult<DatabaseComponent<MappingConfiguration>> registration)
        {
            var cfg = registration.Instance.Database.Configuration;

            var mapping = registration.Instance.Component;

            var assemblies = registration?.Assemblies;

            if (assemblies != null)
            {
                for (int i = 0; i < assemblies.Count; i++)
                {
                    mapping.FluentMappings.AddFromAssembly(assemblies[i]);
                }
            }

            // Apply writes the collected mappings into cfg, which must happen before
            // BuildSessionFactory reads it.
            mapping.Apply(cfg);

            return mapping;
        }

        /// <summary>
        /// The master database is created on defaultDepency directly, while each sub database gets
        /// its own child container.
        /// </summary>
        static Dictionary<string, DatabaseInstance> GetDatabaseMap(IoC defaultDepency)
        {
            var baseDirectory = AppDomainEx.CurrentDomain.BaseDirectory;

            var master = new DatabaseInstance(defaultDepency)
            {
                Configuration = NHibernateConfigurationUtility.Configure(
                    GetMasterCfgPath("App_Data/config/database/", baseDirectory)
                ),
                Name = DataStartupEventProcessor.MasterName
            };

            // Every *.config file in App_Data/config/database/sub under the base directory becomes
            // one sub database.
            FileInfo[] files = DirectoryUtility.GetFiles(
                Path.Combine(
                    baseDirectory,
                    "App_Data/config/database/sub"
                ),
                "*.config"
            );



            // Sized for the sub files plus the master.
            var databaseMap
                = new Dictionary<string, DatabaseInstance>(
                    (files?.Length ?? 0) + 1
                )
                {
                    [DataStartupEventProcessor.MasterName] = master
                };

            if (files != null && files.Length > 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    var dependencyManager = defaultDepency.CreateChild();

                    var name = Path.GetFileNameWithoutExtension(files[i].Name);

                    databaseMap.Add(
                        name,
                        new DatabaseInstance(dependencyManager)
                        {
                            Configuration = NHibernateConfigurationUtility.Configure(files[i]),
                            Name = name
                        }
                    );
                }
            }
            return databaseMap;
        }

        /// <summary>
        /// Builds one database's session factory and registers it, with its session helpers, in
        /// that database's container; InitDatabases calls this concurrently for each database.
        /// </summary>
        internal static DatabaseInstance InitDatabaseInstance(IContext context, DatabaseInstance database)
        {
            var dependencyManager = database.DependencyManager;

            NHibernate.Cfg.Configuration cfg = database.Configuration;

            // The listener has to be added before BuildSessionFactory, because the factory is
            // built from the configuration's state at that moment.
            SessionUtility.AddChangeEventListener<EntityChangeEventListener>(
                cfg.EventListeners, new EntityChangeEventListener()
            );

            string databaseName = database.Name;

            var sessionFactory = NHibernateConfigurationUtility.BuildSessionFactory(cfg);

            database.SessionFactory = sessionFactory;

            dependencyManager.Register(
                    sessionFactory
            );

            dependencyManager.Register(
                        cfg
            );

            dependencyManager
            .RegisterNamed(
                        typeof(ISessionAccessor),
                        databaseName,
                        new AsyncLocalSessionAccessor(databaseName)
                    );

            var sessionLazyFactory =
                            CreateSessionLazyValueFactory(sessionFactory, databaseName);

            database.SessionLazyFactory = sessionLazyFactory;

            var hybridSessionLazyFactory = new ThreadStaticSessionLazyFactory(sessionFactory, databaseName);

            dependencyManager.RegisterNamed
                                    (
                                        typeof(ThreadStaticSessionLazyFactory),
                                        databaseName,
                                        hybridSessionLazyFactory
                                    );

            // The same lazy factory object is registered as both ICurrentSessionContext and
            // ISessionLazyFactory. It is also stored on the database for the ISession
            // registrations in InitDatabases.
            dependencyManager
                        .RegisterNamed
                        (
                            typeof(ICurrentSessionContext),
                            databaseName,
                            sessionLazyFactory
                        );


            dependencyManager
                .RegisterNamed
                (
                    typeof(ISessionLazyFactory),
                    databaseName,
                    sessionLazyFactory
                );

            return database;
        }

        /// <summary>
        /// baseDir is the relative config folder and appDir is the application base directory. With
        /// an empty hibernateCfgFile setting, appDir /srv/app gives
        /// /srv/app/App_Data/config/database/master.config; a relative setting is combined with
        /// appDir, and a rooted one is returned unchanged.
        /// </summary>
        internal static string GetMasterCfgPath(string baseDir, string appDir)
        {
            var cfgFile = ConfigurationManager.AppSettings["hibernateCfgFile"];
            if (string.IsNullOrEmpty(cfgFile))
            {
                return Path.Combine(
                    appDir,
                    baseDir,
                    DataStartupEventProcessor.MasterConfigurationFileName
                );
            }
            else if (!Path.IsPathRooted(cfgFile))
            {
                return Path.Combine(
                        appDir,
                        cfgFile
                    );
            }
            return cfgFile;
        }

        /// <summary>
        /// Public and assignable, so the lazy session factory type can be replaced before
        /// InitDatabaseInstance runs; by default it creates a WorkContextSessionLazyFactory.
        /// </summary>
        public static Func<ISessionFactory, string, ISessionLazyFactory> CreateSessionLazyValueFactory
            = (sessionFactory, dbName) => new WorkContextSessionLazyFactory(sessionFactory, dbName);
    }
}
