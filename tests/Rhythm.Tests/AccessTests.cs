/*
 * Tests settings, key-object storage, feature and data authorization, and the anonymous user
 * against the AppHost of the "Global state" xunit collection. AccessModuleSource holds the C#
 * source of a module whose assembly the restart test loads from the host's
 * Modules/AccessModule/bin folder. Its startup handlers register its mappings and repositories, a
 * membership service with its anonymous user, a data authorization manager with the note handler,
 * and the /access/user route. Tests reach the module's types by name, through AppHost.ModuleType,
 * reflection and dynamic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Rhythm.Configuration;
using Rhythm.Data;
using Rhythm.Data.KeyValue;
using Rhythm.Security.AccessControl;
using Rhythm.Startup;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// A module bringing what a membership module hands in (membership service, user repository,
    /// anonymous user), a configuration type, an entity with its map and a data authorization
    /// handler for it.
    /// </summary>
    public static class AccessModuleSource
    {
        /// <summary>
        /// Matches the module name the tests pass to AppHost.ModuleType and the folder of the
        /// assembly they load.
        /// </summary>
        public const string Name = "AccessModule";

        /// <summary>
        /// AccessSettings is the configuration the settings test stores. Note has assigned ids, so
        /// Save numbers rows 1, 2, 3 in array order. NoteAuthorizationHandler turns an OwnerRights
        /// right into the filter Owner == owner. Save and Readable each run in their own
        /// WorkContext, and Readable sorts ids in memory after the query. The startup handlers add
        /// the assembly to the mapping and repository registrations, register the membership
        /// service, the anonymous user and the User and IPrincipal values, register the data
        /// authorization manager, and map /access/user to print the user's name, whether it is
        /// authenticated, and the principal's name.
        /// </summary>
        public const string Source = @"
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using FluentNHibernate.Cfg;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using NHibernate;
using Rhythm;
using Rhythm.Configuration;
using Rhythm.Context;
using Rhythm.Data;
using Rhythm.Security.AccessControl;
using Rhythm.Startup;
using Rhythm.Web;
using Rhythm.Web.Mvc;

namespace AccessModule
{
    public class AccessSettings : ConfigurationBase<AccessSettings>
    {
        public string Motto { get; set; }

        public int Limit { get; set; }
    }

    public class Note : IFormattable
    {
        public virtual int Id { get; set; }

        public virtual string Owner { get; set; }

        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            return Owner;
        }
    }

    public class NoteMap : ClassMapBase<Note>
    {
        public NoteMap()
        {
            Table(""access_note"");
            Id(m => m.Id).GeneratedBy.Assigned();
            Map(m => m.Owner);
        }
    }

    public class OwnerRights
    {
        public string Owner { get; set; }
    }

    /// <summary>
    /// A permission carrying OwnerRights lets its identity read the notes of that owner.
    /// </summary>
    public class NoteAuthorizationHandler : ExprDataAuthorizationHandler<Note, OwnerRights>
    {
        protected override Expression<Func<TResource, bool>> ParseExpression<TResource>(AuthorizationContext<ExprDataAuthorization> context, OwnerRights rights)
        {
            var owner = rights.Owner;
            return x => x.Owner == owner;
        }
    }

    /// <summary>
    /// The module's own queries: rows are written as given and read with the data permission.
    /// </summary>
    public static class Notes
    {
        public static void Save(params string[] owners)
        {
            using (var wc = WorkContext.Create())
            {
                var repository = RepositoryManager.Default.Current.For<Note>();
                for (int i = 0; i < owners.Length; i++)
                {
                    repository.SaveOrUpdate(new Note { Id = i + 1, Owner = owners[i] });
                }
                repository.Flush();
            }
        }

        public static int[] Readable(string identityId)
        {
            using (var wc = WorkContext.Create())
            {
                return RepositoryManager.Default.Current.For<Note>().Query().WithAuth(wc, identityId).Select(x => x.Id).ToList().OrderBy(x => x).ToArray();
            }
        }
    }

    public class AccessUserMap : ClassMapBase<User>
    {
        public AccessUserMap()
        {
            Table(""access_user"");
            Id(m => m.Id).GeneratedBy.Assigned();
            Map(m => m.Username);
            Map(m => m.Name);
        }
    }

    public class UserRepository : RepositoryBase<User>, IUserRepository
    {
        public static readonly User Anonymous = new User { Id = ""anonymous"", Username = ""anonymous"", Name = ""Guest"" };

        public UserRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor)
        {
        }

        public User GetAnonymousUser()
        {
            return Anonymous;
        }

        public User GetByUsername(string username)
        {
            return Get(x => x.Username == username);
        }
    }

    public class MembershipService : IMembershipService
    {
        private readonly IUserRepository users;

        public MembershipService(IUserRepository users)
        {
            this.users = users;
        }

        public virtual User GetAnonymousUser() { return users.GetAnonymousUser(); }
        public virtual User GetUserById(string id) { return null; }
        public virtual User GetUserByUsername(string username) { return null; }
        public virtual void ChangePassword(IContext wc, UserChangePasswordEvent @event) { throw new NotSupportedException(); }
        public virtual User SignIn(IContext wc, ByAccountUserSignInCommand command) { throw new NotSupportedException(); }
        public virtual User SignIn(IContext wc, ByDirectUserSignInCommand command) { throw new NotSupportedException(); }
        public virtual void SignOut(IContext wc) { throw new NotSupportedException(); }
        public virtual User SignUp<TInput>(WorkContext wc, UserSignUpCommandBase<TInput> @event) { throw new NotSupportedException(); }
        public virtual string EncryptPassword(string cleartextPassword) { throw new NotSupportedException(); }
        public virtual string EncryptMd5(string text) { throw new NotSupportedException(); }
    }

    public static class AccessStartupEventProcessor
    {
        static readonly System.Reflection.Assembly assembly = typeof(AccessStartupEventProcessor).Assembly;

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<MappingConfiguration>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<InitComponent<ServiceManager>> @event)
        {
            var services = @event.Event.Component;
            services.RegisterFromAssembly(typeof(IMembershipService).Assembly, assembly);

            var membership = services.Resolve<IMembershipService>();
            var anonymous = new Lazy<User>(membership.GetAnonymousUser);
            User.Initialize(anonymous);
            var users = new UserHttpLazyValueFactory(membership, anonymous);
            ContextDependencyManager.Default.Register<User>(users);
            ContextDependencyManager.Default.Register<IPrincipal>(users, typeof(IPrincipal).FullName);

            var dataAccess = new AccessControlManager<ExprDataAuthorization>(new ExprDataAuthorizationCombiner());
            dataAccess.RegisterHandler(new NoteAuthorizationHandler());
            IoC.Default.Register(dataAccess);
        }

        /// <summary>
        /// Answers /access/user with the request's user: name, whether authenticated, and the
        /// name the request's principal carries.
        /// </summary>
        public static void On(Begin<InitComponent<AreaCollection>> @event)
        {
            @event.Event.Component.Routes.MapGet(""access/user"", context =>
            {
                var user = context.WorkContext().User();
                return context.Response.WriteAsync(user.Name + ""|"" + user.Identity.IsAuthenticated + ""|"" + context.User.Identity.Name);
            });
        }
    }
}";
    }

    [Collection("Global state")]
    public class AccessTests
    {
        private readonly AppHost host;

        /// <summary>
        /// The host comes from the collection, so one running host serves every test here.
        /// </summary>
        public AccessTests(AppHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Finds a module type by its simple name; for example, "Notes" gives AccessModule.Notes
        /// from the AccessModule module.
        /// </summary>
        private static Type Module(string typeName)
        {
            return AppHost.ModuleType("AccessModule", "AccessModule." + typeName);
        }

        /// <summary>
        /// Calls a generic ISettingManager method with a type known only at run time. It picks the
        /// single method of that name with as many parameters as args, closes it over type and
        /// invokes it. Example: ("Update", AccessSettings, wc, settings) calls
        /// Update&lt;AccessSettings&gt;(wc, settings).
        /// </summary>
        private static object Generic(ISettingManager manager, string name, Type type, params object[] args)
        {
            return typeof(ISettingManager).GetMethods().Single(m => m.Name == name && m.GetParameters().Length == args.Length)
                .MakeGenericMethod(type).Invoke(manager, args);
        }

        [Fact]
        public void SettingManagerGivesBackAStoredConfigurationAfterARestart()
        {
            // dynamic, because the type is loaded from the module at run time.
            dynamic settings = Activator.CreateInstance(Module("AccessSettings"));
            settings.Motto = "stay";
            settings.Limit = 7;
            using (var wc = WorkContext.Create())
            {
                // A configuration that was never stored reads as null.
                Assert.Null(SettingManager.Default.Get<PortalConfiguration>(wc));
                Generic(SettingManager.Default, "Update", Module("AccessSettings"), wc, settings);
            }

            // As after a restart: the module's type is loaded anew, so no per-type cache holds it,
            // and a new manager reads every row from the SQLite file in its constructor.
            var restarted = new AssemblyLoadContext("restart", true)
                .LoadFromAssemblyPath(Path.Combine(host.ContentRoot, "Modules", "AccessModule", "bin", "AccessModule.dll"))
                .GetType("AccessModule.AccessSettings");
            Assert.NotEqual(Module("AccessSettings"), restarted);
            using (var wc = WorkContext.Create())
            {
                // Get is closed over the reloaded type, so the read works only if the stored row
                // is not tied to the first Type object.
                dynamic read = Generic(new SettingManager(IoC.Default.Resolve<IRepository<SettingItem>>()), "Get", restarted, wc);
                Assert.Equal("stay", (string)read.Motto);
                Assert.Equal(7, (int)read.Limit);
                // Ticks compares the exact stored time, so a store that rounded the time would
                // fail here.
                Assert.Equal(((DateTime)settings.LastUpdateDate).Ticks, ((DateTime)read.LastUpdateDate).Ticks);
            }
        }

        [Fact]
        public async Task KeyObjectStorageManagerUpdatesAndReturnsAnObjectByKey()
        {
            var storage = KeyObjectStorageManager.Default;
            using (var wc = WorkContext.Create())
            {
                // The key must be unused when the test starts; the second update then replaces the
                // first list.
                Assert.Null(await storage.GetAsync<List<string>>(wc, "access-test"));
                await storage.UpdateAsync(wc, "access-test", new List<string> { "a" });
                await storage.UpdateAsync(wc, "access-test", new List<string> { "a", "b" });
            }
            // A new work context, where the synchronous Get must see what UpdateAsync stored.
            using (var wc = WorkContext.Create())
            {
                Assert.Equal(new[] { "a", "b" }, storage.Get<List<string>>(wc, "access-test"));
            }
        }

        /// <summary>
        /// A permission granting, or with false refusing, one operation through a
        /// FeatureAuthorization right.
        /// </summary>
        private static Permission Allow(IOperation operation, bool value)
        {
            return new Permission
            {
                Operation = operation,
                Rights = new Dictionary<Type, object> { [typeof(FeatureAuthorization)] = new FeatureAuthorization { Value = value } }
            };
        }

        [Fact]
        public void FeatureAuthorizationAnswersAsTheRoleAndUserPermissionsSay()
        {
            var manager = new AccessControlManager<FeatureAuthorization>(new FeatureAuthorizationCombiner());
            // The init scope is opened and closed at once inside a work context; afterwards the
            // manager must know four operations on User.
            using (var wc = WorkContext.Create())
            using (wc.BeginInit(manager))
            {
            }
            Assert.Equal(4, manager.Operations.Count(o => o.ResourceType == typeof(User)));
            manager.RegisterHandler(new FeatureAuthorizationHandler());

            var user = new User { Id = "7", Username = "ann" };
            var id = user.PrincipalId();
            // Permissions are stored under AccessControlUtility.Ref(id), which allows read and
            // refuses update, and under id itself, which allows create; the helper answers from
            // both.
            manager.Update(AccessControlUtility.Ref(id), new[] { Allow(new Read<User>(), true), Allow(new Update<User>(), false) });
            manager.Update(id, new[] { Allow(new Create<User>(), true) });

            var auth = manager.CreateUserFeatureAuthorizationHelper(user);
            // Read and Create are allowed, Update is refused, and Delete, never granted, is
            // refused. HasAuth with several operations needs all of them, HasAuthAny needs one,
            // and user 8 has no permissions at all.
            Assert.True(auth.HasAuth(null, new Read<User>()));
            Assert.True(auth.HasAuth(null, new Create<User>()));
            Assert.False(auth.HasAuth(null, new Update<User>()));
            Assert.False(auth.HasAuth(null, new Delete<User>()));
            Assert.False(auth.HasAuth(null, new IOperation[] { new Read<User>(), new Update<User>() }));
            Assert.True(auth.HasAuthAny(null, new Update<User>(), new Create<User>()));
            Assert.False(auth.HasAuthAny(null, new Update<User>(), new Delete<User>()));
            Assert.False(manager.CreateUserFeatureAuthorizationHelper(new User { Id = "8" }).HasAuthAny(null, new Read<User>()));
        }

        [Fact]
        public async Task FeatureAuthManagerMadeAtStartGuardsActions()
        {
            // The manager made at startup must be the one IoC gives out, so permissions set here
            // reach request handling.
            var manager = AccessControlManager<FeatureAuthorization>.Instance;
            Assert.Same(manager, IoC.Default.Resolve<AccessControlManager<FeatureAuthorization>>());
            // The request's user is this module's anonymous user.
            manager.Update(new User { Id = "anonymous" }.PrincipalId(), new[] { Allow(new Read<User>(), true) });
            using (var client = new HttpClient())
            {
                // Sent as an ajax request (see IsAjaxRequest); the refusal is expected as a 403
                // with the permission message in the body.
                client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
                // Read was granted to the anonymous user above, so this action answers "read";
                // Edit needs something not granted.
                Assert.Equal("read", await client.GetStringAsync(host.Url("/Admin/Guard/Read")));
                var refused = await client.GetAsync(host.Url("/Admin/Guard/Edit"));
                Assert.Equal(System.Net.HttpStatusCode.Forbidden, refused.StatusCode);
                Assert.Contains("您没有执行当前操作所需的权限", await refused.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public void WithAuthKeepsOnlyTheRowsTheDataPermissionAllows()
        {
            var notes = Module("Notes");
            // Ids follow the array order: notes 1 and 3 belong to ann, and note 2 to bob.
            notes.GetMethod("Save").Invoke(null, new object[] { new[] { "ann", "bob", "ann" } });
            dynamic annsNotes = Activator.CreateInstance(Module("OwnerRights"));
            annsNotes.Owner = "ann";
            var manager = IoC.Default.Resolve<AccessControlManager<ExprDataAuthorization>>();
            // reader may read notes owned by ann, stranger has an empty permission set, and
            // unknown has nothing stored.
            manager.Update("User:reader", new[]
            {
                new Permission
                {
                    // Read<Note> is built by reflection, because Note is a module type known only
                    // at run time.
                    Operation = (IOperation)Activator.CreateInstance(typeof(Read<>).MakeGenericType(Module("Note"))),
                    Rights = new Dictionary<Type, object> { [Module("OwnerRights")] = annsNotes }
                }
            });
            manager.Update("User:stranger", new Permission[0]);

            var readable = notes.GetMethod("Readable");
            // Only ann's notes 1 and 3 pass the filter; with an empty permission set, or no entry
            // at all, no row is readable rather than every row.
            Assert.Equal(new[] { 1, 3 }, (int[])readable.Invoke(null, new object[] { "User:reader" }));
            Assert.Empty((int[])readable.Invoke(null, new object[] { "User:stranger" }));
            Assert.Empty((int[])readable.Invoke(null, new object[] { "User:unknown" }));
        }

        [Fact]
        public async Task RequestOfNobodyIdentifiedHasTheAnonymousUser()
        {
            using (var client = new HttpClient())
            {
                // Expected: the anonymous user's name "Guest", False for authenticated, and
                // "anonymous" as the request principal's name, which differs from the user's
                // display name.
                Assert.Equal("Guest|False|anonymous", await client.GetStringAsync(host.Url("/access/user")));
            }
        }
    }
}
