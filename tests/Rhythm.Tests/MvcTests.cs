/*
 * Drives the MVC pipeline of the running host against a module compiled from MvcModuleSource. The
 * module maps a Track entity and its repository into NHibernate and registers the Shop and Admin
 * areas from startup events. It also adds controllers that report how they were activated, bind
 * pagination, build a DataTable, carry authorization attributes or throw. The tests call those
 * URLs over HTTP and check per-area routing, 404 answers, query-string and form binding of
 * DataTable queries, and error handling. Unhandled exceptions must reach Exceptionless and the log
 * file but stay out of the response body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Exceptionless;
using Newtonsoft.Json.Linq;
using Rhythm.Logging;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// AppHost finds this class by its ModuleSource suffix; Name becomes both the module folder and
    /// the assembly name.
    /// </summary>
    public static class MvcModuleSource
    {
        public const string Name = "MvcModule";

        // Area "Shop": its controllers live in a namespace with the segment "Shop"; area "Admin"
        // likewise.
        public const string Source = @"
using System;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using NHibernate;
using Rhythm;
using Rhythm.Data;
using Rhythm.Security.AccessControl;
using Rhythm.Startup;
using Rhythm.Web;
using Rhythm.Web.Html;
namespace MvcModule.Web.Shop
{
    public class Track
    {
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
        public virtual int Plays { get; set; }
    }

    public class TrackMap : ClassMapBase<Track>
    {
        public TrackMap()
        {
            Id(x => x.Id);
            Map(x => x.Title);
            Map(x => x.Plays);
        }
    }

    public class TrackRepository : NHibernateRepository<Track>
    {
        public TrackRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor)
        {
        }
    }

    public class ShopAreaRegistration : AreaRegistrationBase
    {
        public ShopAreaRegistration()
        {
            areaName = ""Shop"";
        }

        public override void RegisterArea()
        {
            MapRoute(""Shop"", ""Shop/{controller}/{action}/{id?}"");
        }
    }

    public static class ShopStartupEventProcessor
    {
        static readonly Assembly assembly = typeof(ShopStartupEventProcessor).Assembly;

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<FluentNHibernate.Cfg.MappingConfiguration>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<InitComponent<AreaCollection>> @event)
        {
            @event.Event.Component.RegisterArea(@event.GetContext(), new ShopAreaRegistration());
            @event.Event.Component.RegisterArea(@event.GetContext(), new MvcModule.Web.Admin.AdminAreaRegistration());
        }
    }

    public class ProbeController : RhythmControllerBase
    {
        public IActionResult Index() => Content(""shop"");
    }

    public class TracksController : RhythmControllerBase
    {
        static readonly object gate = new object();
        static DataTableBuilder<Track> table;

        public IActionResult Index()
        {
            return Json(new
            {
                Type = GetType().FullName,
                HasContext = WorkContext != null,
                IsCurrent = WorkContext == Rhythm.WorkContext.Current
            });
        }

        public IActionResult Page(IPagination pagination)
        {
            return Json(new { pagination.SkipCount, pagination.TakeCount });
        }

        public IActionResult Fail(string id)
        {
            throw new InvalidOperationException(""Track failure "" + id);
        }

        // Fills the table once and builds its DataTable; answers the table id.
        public IActionResult Table()
        {
            lock (gate)
            {
                if (table == null)
                {
                    var repository = RepositoryManager.Default.Current.For<Track>();
                    foreach (var t in new[] { Tuple.Create(""Blue Train"", 10), Tuple.Create(""So What"", 40), Tuple.Create(""Naima"", 30), Tuple.Create(""Giant Steps"", 20), Tuple.Create(""Equinox"", 50) })
                    {
                        repository.Save(new Track { Title = t.Item1, Plays = t.Item2 });
                    }
                    repository.Flush();
                    table = new DataTableBuilder<Track>()
                        .Columns(c =>
                        {
                            c.AddColumn(x => x.Title);
                            c.AddColumn(x => x.Plays);
                        })
                        .Ajax();
                }
                return Content(table.Options.UniqueId);
            }
        }
    }
}

namespace MvcModule.Web.Admin
{
    public class AdminAreaRegistration : AreaRegistrationBase
    {
        public AdminAreaRegistration()
        {
            areaName = ""Admin"";
        }

        public override void RegisterArea()
        {
            MapRoute(""Admin"", ""Admin/{controller}/{action}/{id?}"");
        }
    }

    public class ProbeController : RhythmControllerBase
    {
        public IActionResult Index() => Content(""admin"");
    }

    public class GuardController : FoundationControllerBase
    {
        [FeatureAuth(typeof(Read<User>))]
        public IActionResult Read() => Content(""read"");

        [FeatureAuth(typeof(Update<User>))]
        public IActionResult Edit() => Content(""edited"");
    }
}";
    }

    [Collection("Global state")]
    public class MvcTests
    {
        /// <summary>
        /// A client of its own for requests whose status is checked here, since host.Get asserts
        /// success.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private readonly AppHost host;

        public MvcTests(AppHost host)
        {
            this.host = host;
        }

        private JObject GetJson(string path)
        {
            return JObject.Parse(host.Get(path));
        }

        [Fact]
        public void ModuleRouteReachesTheControllerFromTheContainerWithTheRequestWorkContext()
        {
            // The anonymous object's Type, HasContext and IsCurrent come back camel-cased, as
            // type, hasContext and isCurrent.
            var json = GetJson("/Shop/Tracks/Index");
            // A Windsor proxy of the controller: ControllerManager registered it with its interceptors.
            Assert.Equal("Castle.Proxies.TracksControllerProxy", (string)json["type"]);
            Assert.True((bool)json["hasContext"]);
            // The controller's WorkContext must be the same object as WorkContext.Current during
            // the request.
            Assert.True((bool)json["isCurrent"]);
        }

        [Fact]
        public void ModuleRoutesReachOnlyTheControllersOfTheirArea()
        {
            // Both areas have a controller named Probe; only the namespace segment decides which
            // one answers.
            Assert.Equal("shop", client.GetStringAsync(host.Url("/Shop/Probe/Index")).Result);
            Assert.Equal("admin", client.GetStringAsync(host.Url("/Admin/Probe/Index")).Result);
            // Tracks lives in Shop, so Management cannot reach it. XQuery answers under
            // Management, as the DataTable tests show, but not under Shop.
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(host.Url("/Management/Tracks/Index")).Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(host.Url("/Shop/XQuery/DataTableQuery?id=x")).Result.StatusCode);
        }

        [Fact]
        public void PaginationIsBoundFromTheQueryString()
        {
            // Pages count from 1: page 3 with pageSize 20 gives skip (3 - 1) × 20 = 40 and take
            // 20.
            var json = GetJson("/Shop/Tracks/Page?page=3&pageSize=20");
            Assert.Equal(40, (int)json["skipCount"]);
            Assert.Equal(20, (int)json["takeCount"]);
        }

        [Fact]
        public void UnknownRoutesAndNonMvcControllersAnswer404()
        {
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(host.Url("/Shop/Nothing/Index")).Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(host.Url("/Nowhere")).Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(host.Url("/Management/ControllerLayerException/Add")).Result.StatusCode);
        }

        [Fact]
        public void DataTableAnswersThePageSearchAndOrderOnGetAndPost()
        {
            // Table seeds the five tracks only on its first call, under a static lock, and every
            // call answers the same table id.
            var id = client.GetStringAsync(host.Url("/Shop/Tracks/Table")).Result;
            // In DataTables terms, start is a zero-based row offset and length the row count.
            // Column 1 is Plays, since Title was added first and Plays second. The criterion
            // filters titles by the value "t".
            var query = new Dictionary<string, string>
            {
                ["start"] = "2",
                ["length"] = "1",
                ["order[0][column]"] = "1",
                ["order[0][dir]"] = "desc",
                ["Criterions[0].Text"] = "Title like ?",
                ["Criterions[0].ValueString"] = "t",
                ["Criterions[0].ValueType"] = "System.String",
                ["Criterions[0].JunctionType"] = "And",
            };
            // Queries reach the table through the Management area, keyed by the id from the Table
            // call.
            var url = "/Management/XQuery/DataTableQuery?id=" + id;
            // The same parameters are sent URL-encoded in the query string for GET, brackets
            // included, and as a form body for POST. Both must give the same answer.
            var get = GetJson(url + "&" + string.Join("&", query.Select(x => WebUtility.UrlEncode(x.Key) + "=" + WebUtility.UrlEncode(x.Value))));
            var post = client.PostAsync(host.Url(url), new FormUrlEncodedContent(query)).Result;
            Assert.Equal(HttpStatusCode.OK, post.StatusCode);
            var posted = JObject.Parse(post.Content.ReadAsStringAsync().Result);

            foreach (var json in new[] { get, posted })
            {
                // "t" matches Blue Train, So What and Giant Steps; by plays descending the third is
                // Blue Train (ascending: So What; unordered: Giant Steps).
                Assert.Equal(3, (int)json["recordsTotal"]);
                // Each data row is an array of strings in column order, so Plays comes back as
                // "10".
                Assert.Equal(new[] { "Blue Train", "10" }, json["data"].Single().ToObject<string[]>());
            }
        }

        [Fact]
        public void UnknownDataTableIdAnswersTheMessage()
        {
            // An unknown id still answers with a success status, since GetJson asserts it,
            // carrying only a message.
            var json = GetJson("/Management/XQuery/DataTableQuery?id=nothing");
            Assert.Equal("can not find PreHandler by this id", (string)json["message"]);
        }

        [Fact]
        public void UnhandledExceptionGoesThroughExceptionlessAndStaysOffThePage()
        {
            var id = Guid.NewGuid().ToString("N");
            // Fail throws with the id in its message, which marks this request's exception in the
            // queue and the log.
            var response = client.GetAsync(host.Url("/Shop/Tracks/Fail?id=" + id)).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            // Outside Development no developer exception page shows the exception to the client.
            Assert.DoesNotContain("Track failure " + id, response.Content.ReadAsStringAsync().Result);
            Assert.Contains(ExceptionlessClient.Default.Queue, e => e.Message == "Track failure " + id);
            // The log line comes through the logger for ExceptionlessClient, so it is flushed
            // before the files are read.
            Log.For<ExceptionlessClient>().Flush();
            var text = string.Concat(Directory.GetFiles(Path.Combine(host.ContentRoot, "App_Data", "logs")).Select(file =>
            {
                // Read with shared access while the logger keeps the files open, and all files are
                // joined into one text.
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    return reader.ReadToEnd();
                }
            }));
            Assert.Contains("Exceptionless: unhandled exception System.InvalidOperationException: Track failure " + id, text);
        }
    }
}
