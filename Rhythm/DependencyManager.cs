/*
 * Wraps a Castle Windsor container so components can be registered by generic type, by runtime
 * type, by instance, by name, or by scanning assemblies for pairs that follow a naming convention.
 * Most registration overloads build a ComponentRegistrationDef and pass it to
 * Register<T>(ComponentRegistrationDef<T>). That method chooses the implementation or instance
 * and, when proxying is on, checks transactional methods and hands the registration to
 * AopUtility.AddDeaultInterceptor. It then applies the configured lifestyle, marks the
 * registration as default and registers it. Child managers are configured from a clone of the
 * parent's setting and keep a reference to the parent.
 */
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Rhythm.ErrorHandling;
using Rhythm.Hook;
using Rhythm.Reflection;
using Rhythm.Transaction;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Rhythm
{
    /// <summary>
    /// 依赖管理器
    /// </summary>
    public class DependencyManager<TConstriant> : IDependencyManager<TConstriant>
    {
        /// <summary>
        /// Formats the ComponentInitException message in CreateImplementationInstance the same way
        /// whatever the current thread culture is.
        /// </summary>
        static readonly CultureInfo culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Appended to the component suffix when no impl suffix is configured, and its length is
        /// what FindTypes cuts from implementation names during matching.
        /// </summary>
        const string defaultImplStuffix = "Impl";
        /// <summary>
        /// Name endings that FindTypes uses to pick abstractions and implementations out of an
        /// assembly; with a component suffix of Service and no impl suffix configured, the impl
        /// suffix becomes ServiceImpl.
        /// </summary>
        readonly string componentTypeNameStuffix;
        readonly string implTypeNameStuffix;

        /// <summary>
        /// Null leaves the container's own default lifestyle in place; see SetLifestyle.
        /// </summary>
        protected LifestyleType? lifeStyle;
        /// <summary>
        /// When true, Register&lt;T&gt; skips validation and interceptor setup and registers the
        /// instance or implementation directly.
        /// </summary>
        protected bool noProxy;
        protected WindsorContainer container;
        /// <summary>
        /// Both services are required at construction unless proxying is off, and the
        /// TransactionFactory and ExceptionController properties can replace them later;
        /// Register&lt;T&gt; reads the current values at each registration.
        /// </summary>
        private ITransactionFactory s_transactionFactory;
        private IExceptionManager s_exceptionController;
        protected DependencyManagerSetting setting;
        /// <summary>
        /// Set only by the two child constructors and exposed through Parent.
        /// </summary>
        private IDependencyManager<TConstriant> parent;

        /// <summary>
        /// Copies the setting's values into fields once, so later changes to the setting object do
        /// not affect this manager, although the object itself is kept for children to clone.
        /// </summary>
        public DependencyManager(DependencyManagerSetting setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException("setting");
            }
            this.setting = setting;

            // Creates a container when the setting has none, so container is non-null once
            // construction finishes.
            this.container = setting.Container ?? new WindsorContainer();
            this.lifeStyle = setting.LifeStyle;
            this.s_exceptionController = setting.ExceptionController;
            this.s_transactionFactory = setting.TransactionFactory;

            // With proxying on, both services must be supplied; with NoProxy set, either may be
            // null, because Register<T> only uses them on the proxy path.
            if (!setting.NoProxy)
            {
                if (s_exceptionController == null)
                {
                    throw new ArgumentNullException("setting.ExceptionController");
                }
                if (s_transactionFactory == null)
                {
                    throw new ArgumentNullException("setting.TransactionFactory");
                }
            }
            this.componentTypeNameStuffix = setting.ComponentTypeNameStuffix;
            // A null component suffix yields just Impl here, because concatenating null with a
            // string gives the other string.
            this.implTypeNameStuffix = setting.ImplTypeNameStuffix ?? componentTypeNameStuffix + defaultImplStuffix;
            this.noProxy = setting.NoProxy;

        }
        /// <summary>
        /// A child is configured from CloneChild of the parent's setting and then remembers the
        /// parent; the interface overload reaches the setting through the Setting property instead
        /// of the field.
        /// </summary>
        public DependencyManager(DependencyManager<TConstriant> parent) : this(parent.setting.CloneChild())
        {
            this.parent = parent;
        }
        public DependencyManager(IDependencyManager<TConstriant> parent) : this(parent.Setting.CloneChild())
        {
            this.parent = parent;
        }

        /// <summary>
        /// Static helpers that return builders restricted to types satisfying TConstriant; they are
        /// not tied to any manager instance.
        /// </summary>
        public static DepedencyBuilder<TComponent> CreateDepedency<TComponent>()
            where TComponent : class, TConstriant
        {
            return new DepedencyBuilder<TComponent>();
        }
        public static RegistrationBuilder<TComponent> CreateRegistration<TComponent>()
            where TComponent : class, TConstriant
        {
            return new RegistrationBuilder<TComponent>();
        }

        /// <summary>
        /// Maps the configured lifestyle onto the matching Windsor fluent call; values without a
        /// case here, such as Undefined or Custom, fall through and leave the registration
        /// unchanged.
        /// </summary>
        protected void SetLifestyle<TComponent>(ComponentRegistration<TComponent> registration)
            where TComponent : class
        {
            if (!this.lifeStyle.HasValue)
                return;

            switch (this.lifeStyle)
            {
                case LifestyleType.Singleton:
                    registration.LifestyleSingleton();
                    break;
                case LifestyleType.Thread:
                    registration.LifestylePerThread();
                    break;
                case LifestyleType.Transient:
                    registration.LifestyleTransient();
                    break;
                case LifestyleType.Pooled:
                    registration.LifestylePooled();
                    break;
                case LifestyleType.Scoped:
                    registration.LifestyleScoped();
                    break;
            }
        }

        /// <summary>
        /// 用现有的 WindsorContainer 初始化
        /// </summary>
        public void Initialize(WindsorContainer windsorContainer)
        {
            if (windsorContainer == null)
            {
                throw new ArgumentNullException("windsorContainer");
            }
            // Replaces the container for all later calls; registrations made on the previous
            // container are not carried over, and setting.Container keeps its old value.
            container = windsorContainer;
        }
        /// <summary>
        /// 获取依赖
        /// </summary>
        public TComponent Resolve<TComponent>(IDepedency<TComponent> depedency)
            where TComponent : class
        {
            string key = GetKey(depedency);
            return this.container.Resolve<TComponent>(key);
        }

        /// <summary>
        /// 获取依赖
        /// </summary>
        public TComponent Resolve<TComponent>(IObjectBuilder<IDepedency<TComponent>> depedencyBuilder)
            where TComponent : class
        {
            // The builder runs on every call, and its result is then resolved by its type-and-name
            // key.
            return Resolve(depedencyBuilder.Build());
        }


        private static string GetKey<TComponent>(IDepedency<TComponent> depedency)
            where TComponent : class
        {
            // The key RegisterNamed registers under and Resolve<T>(name) reads.
            return Named(depedency.ComponentType, depedency.Name);
        }

        /// <summary>
        /// 重写类型定义关系
        /// </summary>
        public void Override<T>() where T : class
        {
            // Registers T as its own implementation; Register<T> then drops the equal
            // implementation type, so the I-prefixed interface forwarding in OnPreRegister
            // applies.
            this.RegisterOverride<T, T>(default(T));
        }
        /// <summary>
        ///  重写接口T相关实现为类型TTarget
        /// </summary>
        public void Override<TSource, TTarget>()
            where TSource : class
            where TTarget : class, TSource
        {
            this.RegisterOverride<TSource, TTarget>(default(TTarget));
        }
        /// <summary>
        /// 重写接口TSource相关实现为实例TTarget
        /// </summary>
        /// <param name="instance">重写的实例</param>
        public void Override<TSource, TTarget>(TTarget instance)
            where TSource : class
            where TTarget : class, TSource
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            this.RegisterOverride<TSource, TTarget>(instance);

        }
        private void RegisterOverride<TSource, TTarget>(TTarget instance)
            where TSource : class
            where TTarget : class, TSource
        {
            // IsDefault makes this the component resolved for TSource even if another one was
            // registered earlier; the instance is null for the two type-only overloads.
            var registration = Component.For<TSource>().OverWrite().IsDefault();
            this.Register(new ComponentRegistrationDef<TSource>
            {
                Registration = registration,
                ComponentType = TypeTable<TSource>.Type,
                ImplType = typeof(TTarget),
                Instance = instance
            });
        }

        public WindsorContainer Container
        {
            get
            {
                if (container == null)
                {
                    throw new InvalidOperationException("The IoC container has not been initialized!");
                }
                return container;
            }
        }
        public IDependencyManager<TConstriant> Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
		/// 获取指定类型的实例
		/// </summary>
		/// <typeparam name="T">类型</typeparam>
		/// <returns>指定类型的实例</returns>
		public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// 获取指定类型和指定名称的实例
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="name">名称</param>
        /// <returns>指定类型的实例</returns>
        public T Resolve<T>(string name)
        {
            // Looks up by the key built from typeof(T) and the name, so it finds components
            // registered through RegisterNamed with the same type and name.
            return container.Resolve<T>(Named(typeof(T), name));
        }

        /// <summary>
        /// 获取指定类型的实例
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>指定类型的实例</returns>
        public object Resolve(Type type)
        {
            return container.Resolve(type);
        }

        /// <summary>
        /// 试着获取指定类型的实例，失败时返回null
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="component">指定类型的实例</param>
        /// <returns>是否获取成功</returns>
        public bool TryResolve<T>(out T component) where T : class
        {
            // Only a missing registration becomes false; if the component exists but cannot be
            // built, for example because one of its dependencies is missing, Resolve still throws.
            if (!container.Kernel.HasComponent(typeof(T)))
            {
                component = null;
                return false;
            }
            component = container.Resolve<T>();
            return true;
        }
        /// <summary>
        /// 试着获取指定类型的实例，失败时返回null
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="component">指定类型的实例</param>
        /// <returns>是否获取成功</returns>
        public bool TryResolve(Type type, out object component)
        {
            if (!container.Kernel.HasComponent(type))
            {
                component = null;
                return false;
            }
            component = container.Resolve(type);
            return true;
        }

        /// <summary>
        /// Public so callers can build the same name-based key that the manager registers and
        /// resolves under.
        /// </summary>
        public static string Named(Type type, string name)
        {
            return DependencyUtility.Named(type, name);
        }

        /// <summary>
        /// 根据指定的实例注册组件
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="name">名称</param>
        /// <param name="instance">实例</param>
        public void RegisterNamed(Type type, string name, object instance)
        {
            // The component is registered under the key that Resolve<T>(string) and
            // Resolve(IDepedency) rebuild from the type and name; a null instance registers the
            // type itself, because Register<T> then finds neither an instance nor an
            // implementation.
            var registration = Component.For(type).Named(Named(type, name));
            this.Register(new ComponentRegistrationDef<object>
            {
                Registration = registration,
                ComponentType = type,
                Instance = instance
            });
        }
        public void RegisterNamed(Type type, string name, Type implType)
        {
            var registration = Component.For(type).Named(Named(type, name));
            this.Register(new ComponentRegistrationDef<object>
            {
                Registration = registration,
                ComponentType = type,
                ImplType = implType
            });
        }

        /// <summary>
        /// 注册类型为约定类型的组建
        /// </summary>
        /// <typeparam name="TComponent">组件类型</typeparam>
        public void Register<TComponent>() where TComponent : class, TConstriant
        {
            // Self-registration: with no instance or implementation, Register<T> later forwards
            // the type's I-prefixed interface if the type implements one.
            var registration = Component.For<TComponent>();
            this.SetLifestyle(registration);
            this.Register(new ComponentRegistrationDef<TComponent>
            {
                Registration = registration,
                ComponentType = TypeTable<TComponent>.Type
            });
        }

        /// <summary>
        /// 根据指定的实例注册组件为公开接口服务
        /// </summary>
        /// <typeparam name="TComponent">组件类型</typeparam>
        /// <param name="instance">组件实例</param>
        public void Register<TComponent>(TComponent instance)
            where TComponent : class, TConstriant
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Could not register component '" + typeof(TComponent).Name + "' from instance, instance null");
            }

            var registration = Component.For<TComponent>();
            this.Register(new ComponentRegistrationDef<TComponent>
            {
                Registration = registration,
                ComponentType = TypeTable<TComponent>.Type,
                Instance = instance
            });

        }


        /// <summary>
        /// 根据指定的类型注册组件为公开接口服务
        /// </summary>
        /// <typeparam name="TComponent">组件类型</typeparam>
        /// <typeparam name="TImpl">实现组件接口的类型</typeparam>
        public void Register<TComponent, TImpl>()
            where TComponent : class, TConstriant
            where TImpl : class, TComponent
        {
            // ImplementedBy is set here already; on the no-proxy path Register<T> compares it with
            // Implementation and does not set it again.
            var registration = Component.For<TComponent>().ImplementedBy<TImpl>();
            this.Register(new ComponentRegistrationDef<TComponent>
            {
                Registration = registration,
                ComponentType = TypeTable<TComponent>.Type,
                ImplType = TypeTable<TImpl>.Type
            });
        }

        /// <summary>
        /// 根据指定的类型注册组件为公开接口服务
        /// </summary>
        /// <param name="componentType">组件类型</param>
        public void Register(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException("componentType", "Could not register component, componentType null");
            }

            var registration = Component.For(componentType);

            this.Register(new ComponentRegistrationDef<object>
            {
                Registration = registration,
                ComponentType = componentType,
            });
        }
        /// <summary>
        /// 根据指定的类型注册组件为公开接口服务
        /// </summary>
        /// <param name="componentType">组件类型</param>
        /// <param name="implType">实现组件接口的类型</param>
        public void Register(Type componentType, Type implType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException("componentType", "Could not register component, componentType null");
            }
            if (implType == null)
            {
                throw new ArgumentNullException("implType", "Could not register component '" + componentType.Name + "', implType null");
            }
            // Rejects an implementation that cannot be stored as the component type before
            // anything reaches the container.
            if (!componentType.IsAssignableFrom(implType))
            {
                throw new ArgumentException("implType must assignable from implType ", "implType");
            }
            var registration = Component.For(componentType);
            this.Register(new ComponentRegistrationDef<object>
            {
                Registration = registration,
                ComponentType = componentType,
                ImplType = implType
            });
        }
        /// <summary>
        /// 根据指定的类型注册组件为公开接口服务
        /// </summary>
        /// <param name="componentType">组件类型</param>
        /// <param name="instance">实现组件接口的实例</param>
        public void Register(Type componentType, object instance)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException("componentType", "Could not register component, componentType null");
            }
            if (instance == null)
            {
                throw new ArgumentNullException("instance", "Could not register component '" + componentType.Name + "', instance null");
            }
            // IsInstanceOfType also accepts instances of subclasses of componentType and, for an
            // interface, any class that implements it.
            if (!componentType.IsInstanceOfType(instance))
            {
                throw new ArgumentException("Could not register component '" + componentType.Name + "' from instance, instance Type must assignable from componentType ", "instance");
            }

            var registration = Component.For(componentType);
            this.Register(new ComponentRegistrationDef<object>
            {
                Registration = registration,
                ComponentType = componentType,
                Instance = instance
            });
        }
        /// <summary>
        /// Central step behind the typed and untyped overloads. Example:
        /// Register&lt;OrderService&gt;() with proxying on, where OrderService implements
        /// IOrderService, gives componentType OrderService, implType null and serviceType
        /// OrderService. The registration is ImplementedBy OrderService, no implementation forward
        /// is added, and OnPreRegister forwards IOrderService, so both types resolve to the same
        /// component.
        /// </summary>
        public void Register<T>(ComponentRegistrationDef<T> registrationInfo) where T : class
        {

            if (registrationInfo == null)
            {
                throw new ArgumentNullException("registrationInfo", "Could not register component '" + typeof(T).Name + "' from ComponentRegistrationDef, registrationInfo null");
            }

            var registration = registrationInfo.Registration;
            var componentType = registrationInfo.ComponentType;
            var implType = registrationInfo.ImplType;
            // An implementation equal to the component type counts as none, so self-registrations
            // reach the default-interface step below.
            if (implType == componentType)
                implType = null;

            var instance = registrationInfo.Instance;

            // Sealed classes are registered plainly because a class proxy has to derive from the
            // type; interfaces are never sealed, so they always take the proxy path when proxying
            // is on.
            bool needAopWrapper = !noProxy && !componentType.IsSealed;
            // The type the container builds: the implementation if one was given, otherwise the
            // component type itself.
            var serviceType = implType ?? componentType;
            if (needAopWrapper)
            {

                MethodInfo[] methods;
                // Throws ComponentInitException if a public non-virtual method on the component or
                // on its implementation carries TransactionalAttribute, because proxies can
                // intercept only virtual members; the out array is not used afterwards.
                ValidateAttributeUseage<TransactionalAttribute>(componentType, out methods);
                if (implType != null)
                {
                    ValidateAttributeUseage<TransactionalAttribute>(implType, out methods);
                }

                if (instance != null)
                {
                    // The factory returns the captured instance on every resolve, unlike the
                    // no-proxy path, which registers it with Instance.
                    registration.UsingFactoryMethod(f => instance);
                }
                else
                {
                    registration.ImplementedBy(serviceType);
                }
                // Forwarding the implementation type makes it resolvable as well as the component
                // type.
                if (serviceType != componentType)
                {
                    registration.Forward(serviceType);
                }
                // Uses the current service values, which the property setters may have changed
                // since construction.
                if (s_transactionFactory != null || s_exceptionController != null)
                {
                    AopUtility.AddDeaultInterceptor(container, registration, componentType, implType, s_transactionFactory, s_exceptionController);
                }
            }
            else
            {
                if (instance != null)
                {
                    // Windsor hands out this exact object and no implementation type is set.
                    registration.Instance(instance);
                }
                else if (implType != null && registration.Implementation != implType)
                {
                    registration.ImplementedBy(implType);
                }
            }

            // Only components with neither an instance nor an implementation go through the
            // overridable OnPreRegister hook; with the default hook, a class named X forwards its
            // interface IX.
            if (instance == null && implType == null)
            {
                this.OnPreRegister(registrationInfo);
            }

            // Lifestyle and IsDefault come last so they apply whichever branch ran above.
            this.SetLifestyle(registration);
            registration.IsDefault();
            this.container.Register(registration);
        }

        /// <summary>
        /// These overloads pass straight to the container and skip the lifestyle, validation,
        /// interceptor and IsDefault steps of Register&lt;T&gt;.
        /// </summary>
        public IWindsorContainer Register(ComponentRegistration registration)
        {
            return this.container.Register(registration);
        }
        public IWindsorContainer Register(params ComponentRegistration[] registrations)
        {
            return this.container.Register(registrations);
        }
        public IWindsorContainer Register(params IRegistration[] registrations)
        {
            return this.container.Register(registrations);
        }

        /// <summary>
        /// Subclasses can override this to add other forwards; the base version adds only the
        /// I-prefixed interface.
        /// </summary>
        protected virtual void OnPreRegister<T>(ComponentRegistrationDef<T> registration)
            where T : class
        {
            AddDefaultInterface(registration, registration.ComponentType);
        }

        #region private
        protected static void AddDefaultInterface<T>(ComponentRegistrationDef<T> registration, Type componentType) where T : class
        {
            // Matches by exact simple name, so for OrderService an interface named IOrderService
            // from any namespace qualifies, and the first match GetInterfaces returns is
            // forwarded.
            var interfaces = componentType.GetInterfaces();
            string name = "I" + componentType.Name;
            var inter = interfaces.FirstOrDefault(m => m.Name == name);
            if (inter != null)
            {
                registration.Registration.Forward(inter);
            }
        }
        #endregion
        /// <summary>
		/// 释放指定的实例
		/// </summary>
		/// <param name="obj">指定的实例</param>
		public void Release(object obj)
        {
            container.Release(obj);
        }

        /// <summary>
        /// 判断指定类型的组件是否注册
        /// </summary>
        /// <typeparam name="TComponent">指定类型</typeparam>
        /// <returns>如果指定类型的组件已注册则返回true，否则返回false</returns>
        public bool HasComponent<TComponent>()
        {
            return container.Kernel.HasComponent(typeof(TComponent));
        }

        /// <summary>
        /// 判断指定类型的组件是否已注册
        /// </summary>
        /// <param name="componentType">指定类型</param>
        /// <returns>如果指定类型的组件已注册则返回true，否则返回false</returns>
        public bool HasComponent(Type componentType)
        {
            return container.Kernel.HasComponent(componentType);
        }

        /// <summary>
        /// Scans the implementation assembly, or the abstraction assembly when none is given, and
        /// registers each pair found; null means no implementation candidates were found and
        /// nothing was registered.
        /// </summary>
        public List<FindedComponentTypeInfo> RegisterFromAssembly(Assembly abstractAssembly, Assembly implAssembly = null)
        {
            if (abstractAssembly == null)
            {
                throw new ArgumentNullException("abstractAssembly");
            }

            var entries = FindTypes(abstractAssembly, implAssembly ?? abstractAssembly);
            if (entries != null)
            {
                this.Register(entries);
                return entries;
            }
            return null;
        }
        public List<FindedComponentTypeInfo> RegisterFromAssembly(IList<Assembly> assemblies)
        {
            // Null or empty input returns null, while assemblies that yield nothing give an empty
            // list.
            if (assemblies == null || assemblies.Count == 0)
            {
                return null;
            }
            var result = new List<FindedComponentTypeInfo>();
            // Duplicate assemblies are skipped, and each assembly is matched only against its own
            // types, never across assemblies.
            foreach (var assembly in assemblies.Distinct())
            {
                var entries = FindTypes(assembly, assembly);
                if (entries != null)
                {
                    result.AddRange(entries);
                    Register(entries);
                }
            }
            return result;
        }

        /// <summary>
        /// Entries without ImpType register the component type alone; entries that pair a type with
        /// itself, as FindTypes produces when nothing matches, get the same treatment from
        /// Register&lt;T&gt;.
        /// </summary>
        protected virtual void Register(List<FindedComponentTypeInfo> entries)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                var info = entries[i];
                if (info.ImpType == null)
                {
                    Register(info.ComponentType);
                }
                else
                {
                    Register(info.ComponentType, info.ImpType);
                }
            }
        }
        /// <summary>
        /// Same as constructing a DependencyManager with this manager as the parent.
        /// </summary>
        public DependencyManager<TConstriant> CreateChild()
        {
            return new DependencyManager<TConstriant>(this);
        }
        /// <summary>
        /// Forwards a base type for a class named by convention. For OrderServiceImpl it strips
        /// Impl, walks the base-class chain for a class named OrderService and forwards the first
        /// one found, otherwise forwards the interface IOrderService if present. A name without
        /// Impl, such as OrderService, only looks for IOrderService. Being static, it uses the
        /// fixed Impl suffix rather than the configured one.
        /// </summary>
        protected static void TryAddBase<TComponent>(Type type, ComponentRegistration<TComponent> registration)
            where TComponent : class, TConstriant
        {
            string typeName = type.Name;
            if (typeName.EndsWith(defaultImplStuffix, StringComparison.Ordinal))
            {
                string realName = typeName.Substring(0, typeName.Length - defaultImplStuffix.Length);
                Type current = type;
                Type baseType;
                while ((baseType = current.BaseType) != null)
                {
                    if (baseType.Name == realName)
                    {
                        registration.Forward(baseType);
                        return;
                    }
                    current = baseType;
                }
                Type componentType = type.GetInterface("I" + realName);
                if (componentType != null)
                {
                    registration.Forward(componentType);
                    return;
                }

            }
            else
            {
                Type componentType = type.GetInterface("I" + typeName);
                if (componentType != null)
                {
                    registration.Forward(componentType);
                    return;
                }
            }

        }
        protected static void AddExportAsAttribute<TComponent>(Type implType, ComponentRegistration<TComponent> registration)
        where TComponent : class, TConstriant
        {
            // Each ExportAsAttribute returned adds its ExportType as a further service of the same
            // registration.
            var exportAsAttributes = implType.GetAttributes<ExportAsAttribute>(true);
            if (exportAsAttributes != null)
            {
                for (int j = 0; j < exportAsAttributes.Length; j++)
                {
                    ExportAsAttribute attribute = exportAsAttributes[j];
                    registration.Forward(attribute.ExportType);
                }
            }
        }
        /// <summary>
        /// Wraps any failure to create the instance, such as a missing public parameterless
        /// constructor, in ComponentInitException and keeps the original as InnerException.
        /// </summary>
        private static object CreateImplementationInstance(Type implType)
        {
            try
            {
                return Activator.CreateInstance(implType);
            }
            catch (Exception ex)
            {
                throw new ComponentInitException(string.Format(culture,
                                                    "无法根据约定的规则创建 Service\"{0}\" 的实例，因为在程序集 \"{1}\" 中找到的Service Implemention类型 \"{2}\" 实例创建失败。\\r\\n更多有关信息，请参见 InnerException。",
                                                    implType.FullName, implType.Assembly.FullName, implType.FullName), ex);

            }
        }
        /// <summary>
        /// 获取符合规则的类型
        /// </summary>
        protected virtual List<FindedComponentTypeInfo> FindTypes(Assembly interfaceAssembly, Assembly implAssembly)
        {
            if (interfaceAssembly == null)
            {
                throw new ArgumentNullException("interfaceAssembly");
            }
            // A null implementation assembly means abstractions and implementations are looked up
            // in the same assembly.
            if (implAssembly == null)
            {
                implAssembly = interfaceAssembly;
            }

            Type[] implTypes = implAssembly.GetTypesWithExcepionHandling();
            List<Type> implTypeList = implTypes.Where(m => m.IsClass && !m.IsAbstract && m.Name.EndsWith(this.componentTypeNameStuffix, StringComparison.Ordinal) ||
                    m.Name.EndsWith(implTypeNameStuffix, StringComparison.Ordinal))
                    .ToList();
            if (implTypeList == null || implTypeList.Count == 0)
            {
                return null;
            }

            // Reuses the first type list when both assemblies are the same, which avoids a second
            // scan.
            Type[] componentTypes = interfaceAssembly == implAssembly ? implTypes : interfaceAssembly.GetTypesWithExcepionHandling();

            // Abstractions are interfaces or abstract classes whose names end with the component
            // suffix.
            List<Type> interfaceTypeList = componentTypes.Where(m => (m.IsInterface || m.IsAbstract)
                                                                && m.Name.EndsWith(this.componentTypeNameStuffix, StringComparison.Ordinal)).ToList();
            // With no abstractions, each candidate is paired with itself, and Register<T> then
            // treats it as a self-registration with default-interface forwarding.
            if (interfaceTypeList == null || interfaceTypeList.Count == 0)
            {
                var result = new List<FindedComponentTypeInfo>(implTypeList.Count);
                for (int i = 0; i < implTypeList.Count; i++)
                {
                    result.Add(new FindedComponentTypeInfo
                    {
                        ImpType = implTypeList[i],
                        ComponentType = implTypeList[i],
                    });
                }
                return result;
            }

            var pairMatchs = new List<FindedComponentTypeInfo>(implTypeList.Count);
            for (int j = 0; j < implTypeList.Count; j++)
            {
                Type impl = implTypeList[j];
                string implName = impl.Name;
                // Derives the base name: with default suffixes, OrderServiceImpl ends in
                // ServiceImpl, so the four characters of Impl are cut to give OrderService, while
                // a name such as OrderService stays unchanged.
                string name = implName.EndsWith(implTypeNameStuffix, StringComparison.Ordinal) ? implName.Substring(0, implName.Length - defaultImplStuffix.Length) : implName;
                // An interface matches when its name without the first character equals the base
                // name, so IOrderService matches OrderService, while an abstract class must match
                // exactly. The abstraction must also be assignable from the candidate, and the
                // first match wins; with no match, the candidate is recorded as its own component.
                Type componentType = interfaceTypeList.FirstOrDefault(m => (m.IsInterface ? m.Name.Substring(1) == name : m.Name == name) && m.IsAssignableFrom(impl));
                pairMatchs.Add(new FindedComponentTypeInfo
                {
                    ImpType = impl,
                    ComponentType = componentType ?? impl
                });
            }
            return pairMatchs;

        }
        /// <summary>
        /// Signals failure only by throwing; GetMethods returns public methods, including inherited
        /// ones, and those that carry the attribute without being virtual are collected into one
        /// message.
        /// </summary>
        static bool ValidateAttributeUseage<TAttribute>(Type type, out MethodInfo[] matchs) where TAttribute : Attribute
        {
            var methods = type.GetMethods();
            if (methods == null || methods.Length == 0)
            {
                matchs = null;
                return true;
            }

            matchs = methods.Where(m => !m.IsVirtual && m.GetAttribute<TAttribute>(true) != null).ToArray();
            if (matchs == null || matchs.Count() == 0)
                return true;

            string message = "";
            foreach (var item in matchs)
            {
                if (!item.IsVirtual)
                {
                    message += StringUtility.Format("方法 \"{0}.{1}\" 上被应用了 " + typeof(TAttribute).FullName + " 注解，但方法没有被标记为 {2},请将方法标记为 public/protected virtual 或去掉方法上的此注解。"
                   , type.FullName, item.Name, "virtual");
                }
                if (item.IsPrivate)
                {
                    message += StringUtility.Format("方法 \"{0}.{1}\" 上被应用了 " + typeof(TAttribute).FullName + " 注解，但方法没有被标记为 {2}, 请将方法标记为 public/protected virtual 或去掉方法上的此注解。"
                   , type.FullName, item.Name, "private");
                }
            }

            if (string.IsNullOrEmpty(message))
                return true;

            // All offending methods are reported together in one exception.
            throw new ComponentInitException(message);
        }
        /// <summary>
        /// A new value affects only registrations made afterwards; components already registered
        /// keep what was set up for them.
        /// </summary>
        public ITransactionFactory TransactionFactory
        {
            get
            {
                return s_transactionFactory;
            }
            set
            {
                s_transactionFactory = value;
            }
        }
        public IExceptionManager ExceptionController
        {
            get
            {
                return s_exceptionController;
            }
            set
            {
                s_exceptionController = value;
            }
        }
        /// <summary>
        /// The child constructors read this to clone the configuration.
        /// </summary>
        public DependencyManagerSetting Setting
        {
            get
            {
                return setting;
            }
        }
    }
}
