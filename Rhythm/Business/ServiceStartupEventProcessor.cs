/*
 * Runs the business layer start-up. The exception controller, then a ServiceManager, then the
 * feature access-control manager are each created, registered in the container where needed, and
 * passed through context.BeginInit in that order, so each later step can resolve what the earlier
 * ones registered.
 */
using Rhythm;
using Rhythm.Data;
using Rhythm.Diagnostics.Trace;
using Rhythm.EventSourcing;
using Rhythm.Logging;
using Rhythm.Startup;
using Rhythm.Threading.Tasks;
using Rhythm.Transaction;
using NHibernate;
using Module = Rhythm.Modular.ModuleInfo;
using Rhythm.ErrorHandling;
using Rhythm.Security.AccessControl;

namespace Rhythm.Business
{
    public static class ServiceStartupEventProcessor
    {

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event)
        {
            IDependencyManager depMgr= @event.Event.DependencyManager;
        }
        #region 业务逻辑层入口
        /// <summary>
        /// 业务逻辑层入口
        /// </summary>
        public static void StartupBusiness(IContext context, IoC depedency, Rhythm.Startup.StartupArgument serviceCollection)
        {
            //命令处理上下文异常处理控制器，分派处理所有发送任务时出现的异常
            var ec = BusinessLayerExceptionController.Instance;
            // The using block is empty, so the scope returned by BeginInit is disposed right away.
            // That closes the controller's initialization before the ServiceManager is constructed
            // with it.
            using (context.BeginInit(ec, depedency))
            {
            }
            var serviceManager = new ServiceManager(ec, depedency.Resolve<ITransactionFactory>(), depedency.Container);
            depedency.Register(serviceManager);
            // Only the first ServiceManager created becomes the process-wide default. Later calls
            // still register their own instance in the container but leave Default unchanged.
            if (ServiceManager.Default==null)
            ServiceManager.Default = serviceManager;
            using (context.BeginInit(serviceManager, depedency, serviceCollection))
            {

            }
            // The feature authorization of FoundationControllerBase and FeatureAuthAttribute; its
            // init event lets processors declare their operations.
            var featureAccess = new AccessControlManager<FeatureAuthorization>(new FeatureAuthorizationCombiner());
            featureAccess.RegisterHandler(new FeatureAuthorizationHandler());
            // The manager is set as the static Instance and registered in the container before its
            // init scope runs, so code reached during that init can find it either way.
            AccessControlManager<FeatureAuthorization>.Instance = featureAccess;
            depedency.Register(featureAccess);
            using (context.BeginInit(featureAccess, depedency))
            {
            }
        }
        #endregion
    }
}
