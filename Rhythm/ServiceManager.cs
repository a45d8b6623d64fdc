using Castle.Windsor;
using Rhythm.ErrorHandling;
using Rhythm.Transaction;

namespace Rhythm
{
    /// <summary>
    /// Container of the business services: classes named *Service, resolved as proxies that run
    /// [Transactional] methods in a transaction and map their exceptions.
    /// </summary>
    public class ServiceManager : DependencyManager<object>
    {
        public ServiceManager(IExceptionManager exceptionController, ITransactionFactory transactionFactory, WindsorContainer container) : base(new DependencyManagerSetting
        {
            ExceptionController = exceptionController,
            TransactionFactory = transactionFactory,
            ComponentTypeNameStuffix = "Service",
            Container = container
        })
        {
        }

        public static ServiceManager Default { get; set; }
    }
}
