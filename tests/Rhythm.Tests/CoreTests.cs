/*
 * Tests for container resolution, work-context values, list views, named dependencies, method
 * exception handlers, the event and command buses, and service hooks. The static constructor sets
 * up the shared IoC container and exception manager only when they are missing, then runs Init on
 * EventBus.Default and CommandBus.Default with this assembly, which the event and command tests
 * need to reach the static processor classes below. Those processors write to the static
 * CoreTestEventProcessor.Calls list, so each test that checks call order clears it first. Several
 * tests also add handlers, hooks or factory registrations to process-wide defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rhythm.ErrorHandling;
using Rhythm.EventSourcing;
using Rhythm.Hook;
using Rhythm.Startup;
using Rhythm.Transaction;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// Event whose Message is its Text; the publish test sends one with Text "hi" and expects
    /// "event:hi" to be recorded.
    /// </summary>
    public class CoreTestEvent : Event
    {
        public string Text { get; set; }

        public override string Message => Text;
    }

    /// <summary>
    /// Command dispatched with an int Input that gives back a string result, as the dispatch test
    /// shows.
    /// </summary>
    public class CoreTestCommand : Command<int, string>
    {
    }

    public class CoreTestComponent
    {
    }

    /// <summary>
    /// Static handlers that each append a tag to Calls, so a test can check which handlers ran and
    /// in what order.
    /// </summary>
    public static class CoreTestEventProcessor
    {
        /// <summary>
        /// One list shared by every processor here and kept across tests; tests clear it before the
        /// calls they check.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public static void On(CoreTestEvent e)
        {
            Calls.Add("event:" + e.Text);
        }

        /// <summary>
        /// Expected to run when wc.BeginInit starts for a CoreTestComponent, before the body of its
        /// using block.
        /// </summary>
        public static void On(Begin<InitComponent<CoreTestComponent>> e)
        {
            Calls.Add("begin-init");
        }

        /// <summary>
        /// Expected to run when the scope returned by BeginInit is disposed, after the body of the
        /// using block.
        /// </summary>
        public static void On(End<InitComponent<CoreTestComponent>> e)
        {
            Calls.Add("end-init");
        }
    }

    /// <summary>
    /// Handlers for CoreTestCommand, all writing to the same Calls list; the dispatch test expects
    /// OnBegin, Process, then OnDone or OnFail, then OnEnd.
    /// </summary>
    public static class CoreTestCommandProcessor
    {
        public static void OnBegin(CoreTestCommand c) => CoreTestEventProcessor.Calls.Add("OnBegin");

        public static string Process(CoreTestCommand c)
        {
            CoreTestEventProcessor.Calls.Add("Process");
            // A negative Input throws, which lets the test follow the failing path through OnFail.
            if (c.Input < 0)
            {
                throw new InvalidOperationException("negative");
            }
            // Input 7 gives "#7".
            return "#" + c.Input;
        }

        public static void OnDone(CoreTestCommand c) => CoreTestEventProcessor.Calls.Add("OnDone");

        public static void OnFail(CoreTestCommand c) => CoreTestEventProcessor.Calls.Add("OnFail");

        public static void OnEnd(CoreTestCommand c) => CoreTestEventProcessor.Calls.Add("OnEnd");
    }

    public interface IGreetingService
    {
        string Greet(string name);

        string Fail();

        string Recover(string id);
    }

    /// <summary>
    /// Fail and Recover always throw, so any normal result from them must come from a registered
    /// handler.
    /// </summary>
    public class GreetingService : IGreetingService
    {
        public virtual string Greet(string name) => "Hello " + name;

        public virtual string Fail() => throw new InvalidOperationException("service failed");

        public virtual string Recover(string id) => throw new InvalidOperationException("not recovered " + id);
    }

    /// <summary>
    /// Both BeginTransaction overloads throw NotSupportedException; tests pass this where a factory
    /// must be given.
    /// </summary>
    public class CoreTestTransactionFactory : ITransactionFactory
    {
        public ITransaction BeginTransaction() => throw new NotSupportedException();

        public ITransaction BeginTransaction(System.Data.IsolationLevel isolationLevel) => throw new NotSupportedException();
    }

    /// <summary>
    /// Shares the "Global state" collection with DataTests, so xUnit does not run tests of the two
    /// classes in parallel.
    /// </summary>
    [Collection("Global state")]
    public class CoreTests
    {
        static CoreTests()
        {
            // Only created when missing, so defaults set up elsewhere are kept.
            if (IoC.Default == null)
            {
                IoC.Initialize();
            }
            if (ExceptionHandlerManager.Default == null)
            {
                ExceptionHandlerManager.Default = new ExceptionHandlerManager();
                MethodExceptionHandlerUtility.AddDefaults(ExceptionHandlerManager.Default);
            }
            // Gives both buses this assembly, where the processor classes above are declared.
            EventBus.Default.Init(typeof(CoreTests).Assembly);
            CommandBus.Default.Init(typeof(CoreTests).Assembly);
        }

        [Fact]
        public void ServiceByConventionResolvesFromTheContainer()
        {
            // Registers into a child of the default container instead of the default container
            // itself.
            var ioc = IoC.Default.CreateChild();
            var manager = new DependencyManager<object>(new DependencyManagerSetting { NoProxy = true, ComponentTypeNameStuffix = "Service", Container = ioc.Container });
            // GreetingService is then resolved through IGreetingService with proxies turned off.
            manager.RegisterFromAssembly(typeof(GreetingService).Assembly);
            Assert.Equal("Hello Ann", manager.Resolve<IGreetingService>().Greet("Ann"));
        }

        [Fact]
        public void ContextValuesAreSeparateAndLazyValuesAreCreatedOncePerContext()
        {
            int created = 0;
            // created counts how often the factory's lazy value is actually evaluated.
            Rhythm.Context.ContextDependencyManager.Default.Register<CoreTestComponent>(new CountingFactory(() => created++));
            using (var a = WorkContext.Create())
            using (var b = WorkContext.Create())
            using (var c = WorkContext.Create())
            {
                a.ServiceProvider.Set("key", 42);
                a.ServiceProvider.Set(new Uri("http://a/"));
                Assert.True(a.ServiceProvider.TryGet(out Uri uri));
                // The Uri was set only on a, so b has none.
                Assert.False(b.ServiceProvider.TryGet(out Uri _));

                var first = a.ServiceProvider.Get<CoreTestComponent>();
                Assert.Same(first, a.ServiceProvider.Get<CoreTestComponent>());
                Assert.NotSame(first, b.ServiceProvider.Get<CoreTestComponent>());
                // Two creations: one for a, reused on the second Get in a, and one for b.
                Assert.Equal(2, created);

                // A lazy value set on the context is kept over the factory.
                var own = new CoreTestComponent();
                c.ServiceProvider.SetContextValue(new DelegatedLazyValue<CoreTestComponent>(c, taken => { taken.Result = own; return true; }));
                Assert.Same(own, c.ServiceProvider.Get<CoreTestComponent>());
            }
        }

        [Fact]
        public void ListViewsAndPartitionsHoldOnlyTheirItems()
        {
            // Two adds give a view holding just 7 and 8, whatever else the backing array holds.
            var view = new Rhythm.Collections.Specialized.PreAllocatedList<int>(new int[10], 4, 6);
            view.Add(7);
            view.Add(8);
            Assert.Equal(2, view.Count);
            Assert.Equal(new[] { 7, 8 }, view);
            // An empty list gives no partitions.
            Assert.Empty(Rhythm.Threading.Tasks.ParallelUtility.GetPartitions(new List<int>()));
        }

        [Fact]
        public void KeyedContextValueIsReadUnderItsKey()
        {
            using (var wc = WorkContext.Create())
            {
                wc.ServiceProvider.Set<string>("color", "red");
                Assert.Equal("red", wc.ServiceProvider.Get<string>("color"));
                // An unset key throws InvalidOperationException rather than giving null.
                Assert.Throws<InvalidOperationException>(() => wc.ServiceProvider.Get<string>("size"));
            }
        }

        [Fact]
        public void NamedDependencyResolvesTheComponentRegisteredUnderItsName()
        {
            var manager = new DependencyManager<object>(new DependencyManagerSetting { NoProxy = true, Container = IoC.Default.CreateChild().Container });
            var service = new GreetingService();
            // Registered under the name "a", which the dependency built below asks for.
            manager.RegisterNamed(typeof(IGreetingService), "a", service);
            Assert.Same(service, manager.Resolve(new DepedencyBuilder<IGreetingService>().Named("a").Build()));
        }

        [Fact]
        public void MethodExceptionHandlerKeyedOnTheInterfaceHandlesTheClassMethod()
        {
            // The handler is added to the shared controller instance and is keyed on the
            // interface's Recover method; it returns "recovered " plus the id.
            BusinessLayerExceptionController.Instance.Handlers.AddRange(new MethodExceptionHandlerBuilder<IGreetingService>()
                .Add((IGreetingService s, string id) => s.Recover(id), (context, target, id) => "recovered " + id).Build());
            var services = new ServiceManager(BusinessLayerExceptionController.Instance, new CoreTestTransactionFactory(), IoC.Default.CreateChild().Container);
            services.RegisterFromAssembly(typeof(GreetingService).Assembly);
            // Recover on GreetingService throws, so this result comes from the handler.
            Assert.Equal("recovered 7", services.Resolve<IGreetingService>().Recover("7"));
        }

        [Fact]
        public void ProcessorReceivesPublishedEventAndInitTraces()
        {
            CoreTestEventProcessor.Calls.Clear();
            EventBus.Default.Publish(new CoreTestEvent { Text = "hi" });
            using (var wc = WorkContext.Create())
            {
                using (wc.BeginInit(new CoreTestComponent()))
                {
                    CoreTestEventProcessor.Calls.Add("inside");
                }
            }
            // "event:hi" comes first, so the handler had already run when Publish returned; the
            // begin and end entries bracket the using body.
            Assert.Equal(new[] { "event:hi", "begin-init", "inside", "end-init" }, CoreTestEventProcessor.Calls);
        }

        [Fact]
        public void CommandRunsItsHandlersInOrder()
        {
            using (var wc = WorkContext.Create())
            {
                CoreTestEventProcessor.Calls.Clear();
                var result = CommandBus.Default.Dispatch<CoreTestCommand, int, string>(new CoreTestCommand { Input = 7 }, wc);
                Assert.Equal("#7", result);
                // Success path: OnDone runs and OnFail does not.
                Assert.Equal(new[] { "OnBegin", "Process", "OnDone", "OnEnd" }, CoreTestEventProcessor.Calls);

                CoreTestEventProcessor.Calls.Clear();
                Assert.ThrowsAny<Exception>(() => CommandBus.Default.Dispatch<CoreTestCommand, int, string>(new CoreTestCommand { Input = -1 }, wc));
                // Failure path: OnFail replaces OnDone, and OnEnd still runs.
                Assert.Equal(new[] { "OnBegin", "Process", "OnFail", "OnEnd" }, CoreTestEventProcessor.Calls);

                // A caller's own async handler takes the place of Process.
                Assert.Equal("h3", CommandBus.Default.Dispatch<CoreTestCommand, int, string>(new CoreTestCommand { Input = 3 }, wc, wc, i => Task.FromResult("h" + i)));
            }
        }

        [Fact]
        public void HooksAndLayerExceptionHandlingRunAroundServiceCalls()
        {
            var calls = new List<string>();
            // The hook calls the real Greet through Proceed and returns its result with "!" added.
            HookManager.Instance.Of<IGreetingService>().Hook(x => x.Greet(null), invocation =>
            {
                calls.Add("before");
                invocation.Return(invocation.Proceed() + "!");
                calls.Add("after");
            });
            // Its own controller rather than the shared instance, so the handler list below sees
            // only this test's exceptions.
            var exceptionManager = new BusinessLayerExceptionController();
            MethodExceptionHandlerUtility.AddDefaults(exceptionManager);
            var handled = new List<Exception>();
            // Records each exception and returns it unchanged.
            exceptionManager.Handlers.Add(ex => { handled.Add(ex); return ex; });
            var ioc = IoC.Default.CreateChild();
            var services = new DependencyManager<object>(new DependencyManagerSetting
            {
                ComponentTypeNameStuffix = "Service",
                ExceptionController = exceptionManager,
                TransactionFactory = new CoreTestTransactionFactory(),
                Container = ioc.Container
            });
            services.RegisterFromAssembly(typeof(GreetingService).Assembly);
            var service = services.Resolve<IGreetingService>();

            Assert.Equal("Hello Ann!", service.Greet("Ann"));
            Assert.Equal(new[] { "before", "after" }, calls);
            var thrown = Assert.Throws<InvalidOperationException>(() => service.Fail());
            // The exception the caller sees is the same instance the handler got, and the handler
            // got it only once.
            Assert.Same(thrown, Assert.Single(handled));
            Assert.True(thrown.HasAlreadyLogged());
        }

        /// <summary>
        /// Lazy-value factory whose value calls onCreate each time it is evaluated, so a test can
        /// count creations.
        /// </summary>
        private class CountingFactory : Rhythm.Core.LazyValueFactoryBase<CoreTestComponent>
        {
            private readonly Action onCreate;

            public CountingFactory(Action onCreate)
            {
                this.onCreate = onCreate;
            }

            public override ILazyValue<CoreTestComponent> Create(IContext context)
            {
                return new DelegatedLazyValue<CoreTestComponent>(context, taken =>
                {
                    onCreate();
                    taken.Result = new CoreTestComponent();
                    return true;
                });
            }

            public override bool TryGetOrCreate(IContext context, out ILazyValue<CoreTestComponent> value)
            {
                value = Create(context);
                // Always reports Created; the context tests still expect the value to be evaluated
                // once per context.
                return TryGetOrCreateResult.Created;
            }
        }
    }
}
