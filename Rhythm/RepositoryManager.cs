/*
 * Dependency manager for repositories, registered in Castle Windsor with a pooled lifestyle and
 * the "Repository" name suffix. Repositories can be resolved directly through For and Of, which
 * set no session. They can also be resolved per work context through Current, which creates one
 * RepositoryContextManager for each context and database name and disposes it along with the
 * context. Registration forwards each repository to both IRepository<TEntity> and
 * IXQueryProvider<TEntity>, so either interface resolves the same component.
 */
using System;
using System.Linq;
using Castle.Core;
using Castle.MicroKernel.Registration;
using Rhythm.Data;
using Rhythm.ErrorHandling;
using Rhythm.Reflection;
using Rhythm.Transaction;

namespace Rhythm {
    public class RepositoryManager : DependencyManager<IRepository> {
        private static readonly Type reposInterfaceGeneric = RepositoryUtility.reposInterfaceGeneric;
        private static readonly Type reposBaseGeneric = RepositoryUtility.reposBaseGeneric;
        private static readonly Type queryProviderGeneric = RepositoryUtility.queryProviderGeneric;

        private readonly MultiDatabaseManager _multiDatabase;
        private readonly DatabaseInstance _database;

        public static RepositoryManager Default { get; set; }
        /// <summary>
        /// The repositories of the current work context, created on first use and disposed with
        /// that context.
        /// </summary>
        public RepositoryContextManager Current
        {
            get
            {
                var context = WorkContext.Current;
                // Outside a work context there is nothing to scope repositories to, so Current
                // returns null.
                if (context == null)
                {
                    return null;
                }
                // The key combines the type name with this manager's database name, so managers
                // for different databases keep separate context managers. With a null database,
                // the key simply ends in "#".
                return context.GetOrAddContextValue(typeof(RepositoryContextManager).FullName + "#" + _database?.Name, () =>
                {
                    var created = BeginContext(context);
                    // Wraps the manager that was already created, and the callback disposes it
                    // when the context disposes the value.
                    return new LazyValueDisposeProxy<RepositoryContextManager>(new ConstantLazyValue<RepositoryContextManager>(created), x => created.Dispose());
                }).GetValue();
            }
        }

        public RepositoryManager(MultiDatabaseManager multiDatabase, DatabaseInstance database, IExceptionManager exceptionController, ITransactionFactory transactionFactory, Castle.Windsor.WindsorContainer container) : base(new DependencyManagerSetting {
            ExceptionController = exceptionController,
            TransactionFactory = transactionFactory,
            ComponentTypeNameStuffix = "Repository",
            Container = container,
            LifeStyle = LifestyleType.Pooled,
        }) {
            _database = database;
            _multiDatabase = multiDatabase;
        }

        public RepositoryContextManager BeginContext(IContext context) {
            return new RepositoryContextManager(context, _multiDatabase, this);
        }

        public string GetDbNamedOf<TEntity>(string dbName) where TEntity : class {
            return Named(typeof(IRepository<TEntity>), dbName);
        }

        public string GetDbNamed<T>(string dbName) {
            return Named(typeof(T), dbName);
        }

        public bool HasFor(Type entityType) {
            return HasComponent(RepositoryUtility.GetInterfaceType(entityType));
        }

        public IRepository<TEntity> Of<TEntity>() where TEntity : class {
            return For<TEntity>();
        }

        public IRepository Of(Type entityType) {
            return For(entityType);
        }

        /// <summary>
        /// Returns null instead of throwing when nothing is registered. The repository comes
        /// straight from the container without a session being set, unlike
        /// RepositoryContextManager.
        /// </summary>
        public IRepository<TEntity> For<TEntity>() where TEntity : class {
            if (!TryResolve(out IRepository<TEntity> query)) {
                return null;
            }
            return query;
        }

        public IRepository For(Type entityType) {
            if (!TryResolve(RepositoryUtility.GetInterfaceType(entityType), out object query)) {
                return null;
            }
            return (IRepository)query;
        }

        /// <summary>
        /// Builds the service and implementation types from the open generics. For example, a
        /// modelType of Order gives IRepository&lt;Order&gt;, implemented by
        /// RepositoryBase&lt;Order&gt; and also forwarded to IXQueryProvider&lt;Order&gt;.
        /// </summary>
        public void RegisterFor(Type modelType) {
            Type repisitoryInterface = reposInterfaceGeneric.MakeGenericType(modelType);
            Type repisitory = reposBaseGeneric.MakeGenericType(modelType);
            Register(new ComponentRegistrationDef<object>(repisitoryInterface, repisitory, null, Component.For(repisitoryInterface).Forward(queryProviderGeneric.MakeGenericType(modelType))));
        }

        protected override void OnPreRegister<T>(ComponentRegistrationDef<T> registration) {
            base.OnPreRegister(registration);

            // The interface is matched by its simple CLR name with the arity suffix, whatever its
            // namespace. Its type-argument array (the entity type) closes the forwarded
            // interfaces.
            Type reposType = registration.ComponentType.GetInterfaces().FirstOrDefault(m => m.Name == "IRepository`1");
            if (reposType != null) {
                var entityType = reposType.GetGenericArguments();
                ForwardInterfaceType(registration.Registration, entityType);
            }
        }

        static void ForwardInterfaceType<T>(ComponentRegistration<T> registration, Type[] entityType) where T : class {
            registration.Forward(reposInterfaceGeneric.MakeGenericType(entityType));
            registration.Forward(queryProviderGeneric.MakeGenericType(entityType));
        }
    }
}
