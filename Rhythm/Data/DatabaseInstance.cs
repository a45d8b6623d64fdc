/*
 * Holds everything needed to work with one database: its NHibernate configuration, session
 * factory, lazy session factory, transaction factory and name. It also keeps the dependency
 * manager passed in at construction.
 */
using NHibernate.Cfg;
using NHibernate.Linq;
using NHibernate.Stat;
using Rhythm.Transaction;

namespace Rhythm.Data {
    public class DatabaseInstance {

        /// <summary>
        /// ComponentAggregateRegistration requires this key in its instances map to pick the master
        /// builder.
        /// </summary>
        public const string MasterName = "master";

        public DatabaseInstance(DependencyManager<object> ioc) {
            DependencyManager = ioc;
        }

        public DependencyManager<object> DependencyManager { get; private set; }
        public NHibernate.Cfg.Configuration Configuration { get; set; }
        public NHibernate.ISessionFactory SessionFactory { get; set; }
        public ISessionLazyFactory SessionLazyFactory { get; set; }
        public ITransactionFactory TransactionFactory { get; set; }
        public string Name { get; set; }

    }
}
