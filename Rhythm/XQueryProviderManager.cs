/*
 * Dependency manager for query providers, registered with the "XQueryProvider" name suffix. Of
 * resolves IXQueryProvider<TEntity>, either from a generic argument or from a runtime type, and
 * returns null when none is registered. Before registration, each component is forwarded to the
 * IXQueryProvider<TEntity> it implements, so it can be resolved by that interface.
 */
using System;
using System.Linq;
using Castle.MicroKernel.Registration;
using Rhythm.Data;
using Rhythm.ErrorHandling;
using Rhythm.Transaction;

namespace Rhythm {
    public class XQueryProviderManager : DependencyManager<IXQueryProvider> {
        private static readonly Type reposGeneric = typeof(IXQueryProvider<>);
        public static XQueryProviderManager Default { get; set; }

        public XQueryProviderManager(IExceptionManager exceptionController, ITransactionFactory transactionFactory, Castle.Windsor.WindsorContainer container) : base(new DependencyManagerSetting {
            ExceptionController = exceptionController,
            TransactionFactory = transactionFactory,
            ComponentTypeNameStuffix = "XQueryProvider",
            Container = container,
        }) {
        }

        public IXQueryProvider<TEntity> Of<TEntity>() where TEntity : class {
            if (!TryResolve<IXQueryProvider<TEntity>>(out var query)) {
                return null;
            }
            return query;
        }

        public IXQueryProvider Of(Type entityType) {
            // Builds the closed type on every call, unlike the repository lookups, which cache it
            // in RepositoryUtility.
            if (!TryResolve(reposGeneric.MakeGenericType(entityType), out object query)) {
                return null;
            }
            return (IXQueryProvider)query;
        }

        protected override void OnPreRegister<T>(ComponentRegistrationDef<T> registration) {
            base.OnPreRegister(registration);

            // Matched by simple name with the arity suffix, so the first interface named
            // IXQueryProvider`1 in GetInterfaces order is used, whatever its namespace.
            Type reposType = registration.ComponentType.GetInterfaces().FirstOrDefault(m => m.Name == "IXQueryProvider`1");
            if (reposType != null) {
                var entityType = reposType.GetGenericArguments();
                registration.Registration.Forward(reposGeneric.MakeGenericType(entityType));
            }
        }
    }
}
