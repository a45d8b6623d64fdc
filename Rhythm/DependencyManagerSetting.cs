using System;
using System.Diagnostics;
using Castle.Core;
using Castle.Windsor;
using Rhythm.ErrorHandling;
using Rhythm.Transaction;

namespace Rhythm
{
    /// <summary>
    /// Settings that control how components are registered in and resolved from the Windsor
    /// container.
    /// </summary>
    [DebuggerDisplay("ComponentTypeNameStuffix = {ComponentTypeNameStuffix}, ImplTypeNameStuffix = {ImplTypeNameStuffix}, LifeStyleSingleton = {LifeStyleSingleton}")]
    public class DependencyManagerSetting
    {
        /// <summary>
        /// when resolving from dependency container, custom component type name stuffix
        /// </summary>
        public string ComponentTypeNameStuffix { get; set; }

        /// <summary>
        /// component implementation class stuffix
        /// </summary>
        public string ImplTypeNameStuffix { get; set; }

        /// <summary>
        /// transaction factory
        /// </summary>
        public ITransactionFactory TransactionFactory { get; set; }

        /// <summary>
        /// The exception manager
        /// </summary>
        public IExceptionManager ExceptionController { get; set; }

        /// <summary>
        /// when resolving an component, set component lifestyle, null will be default
        /// </summary>
        public LifestyleType? LifeStyle { get; set; }

        /// <summary>
        /// if true, never use proxy implementation, e.g proxy framework reflection.emit doesn't allow optional parameters
        /// </summary>
        /// <value><c>true</c> if no proxy; otherwise, <c>false</c>.</value>
        public bool NoProxy { get; set; }

        /// <summary>
        /// the di container
        /// </summary>
        public WindsorContainer Container { get; set; }

        /// <summary>
        /// Shallow copy. The container, transaction factory and exception manager are shared with
        /// this instance; only the property slots are separate.
        /// </summary>
        public DependencyManagerSetting Clone()
        {
            return new DependencyManagerSetting
            {
                ComponentTypeNameStuffix = ComponentTypeNameStuffix,
                ImplTypeNameStuffix = ImplTypeNameStuffix,
                TransactionFactory = TransactionFactory,
                ExceptionController = ExceptionController,
                LifeStyle = LifeStyle,
                NoProxy = NoProxy,
                Container = Container
            };
        }

        /// <summary>
        /// Same settings, but with a new child container whose parent is this container. Windsor
        /// falls back to the parent for services the child lacks, and registrations made in the
        /// child stay out of the parent.
        /// </summary>
        public DependencyManagerSetting CloneChild()
        {
            var child = new WindsorContainer();
            child.Parent = Container;
            return new DependencyManagerSetting
            {
                ComponentTypeNameStuffix = ComponentTypeNameStuffix,
                ImplTypeNameStuffix = ImplTypeNameStuffix,
                TransactionFactory = TransactionFactory,
                ExceptionController = ExceptionController,
                LifeStyle = LifeStyle,
                NoProxy = NoProxy,
                Container = child
            };
        }
    }

    /// <summary>
    /// Marker attribute with no members; only its presence carries meaning.
    /// </summary>
    public class DepedencyAttribute : Attribute { }

    public class ExportAsAttribute : Attribute
    {
        private readonly Type exportType;

        /// <summary>
        /// exportType is required; passing null throws ArgumentNullException.
        /// </summary>
        public ExportAsAttribute(Type exportType)
        {
            this.exportType = exportType;
            if (exportType == null)
            {
                throw new ArgumentNullException(nameof(exportType));
            }
        }

        public Type ExportType
        {
            get { return exportType; }
        }
    }
}
