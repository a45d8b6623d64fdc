/*
 * Defines a module, ViewProbe, that registers the area "Home" and provides a Hello controller,
 * together with two view files placed beside it. Tests then check over HTTP that both its string
 * template and its Razor views render models of the module's own types. The tests reach the app
 * through the shared AppHost.
 */
using System.Collections.Generic;
using Xunit;

namespace Rhythm.Tests
{
    public static class ViewProbeModuleSource
    {
        public const string Name = "ViewProbe";

        // Area "Home"; its views are under Modules/ViewProbe/Web/Home/View/<controller>.
        public const string Source = @"
using Microsoft.AspNetCore.Mvc;
using Rhythm;
using Rhythm.Startup;
using Rhythm.Text;
using Rhythm.Text.Templating;
using Rhythm.Web;
namespace ViewProbe.Web.Home
{
    public class Item
    {
        public string Name { get; set; }
    }

    // Items is an array: modules here are built against the runtime's own assemblies, whose List<>
    // a view compiled against reference assemblies does not know.
    public class Greeting
    {
        public Item[] Items { get; set; }
    }

    public class HomeAreaRegistration : AreaRegistrationBase
    {
        public HomeAreaRegistration()
        {
            areaName = ""Home"";
        }

        public override void RegisterArea()
        {
            MapRoute(""Home"", ""Home/{controller}/{action}/{id?}"");
        }
    }

    public static class HomeStartupEventProcessor
    {
        public static void On(Begin<InitComponent<AreaCollection>> @event)
        {
            @event.Event.Component.RegisterArea(@event.GetContext(), new HomeAreaRegistration());
        }
    }

    public class HelloController : Controller
    {
        static readonly Greeting greeting = new Greeting { Items = new[] { new Item { Name = ""a"" }, new Item { Name = ""b"" } } };

        public IActionResult Plain(string id) => View(""Plain"", id);

        public IActionResult Typed() => View(""Typed"", greeting);

        public IActionResult Template() => Content(new StringTemplate<Greeting>((StringContent)""@foreach (var i in Model.Items) {<b>@i.Name</b>}"").Render(greeting));
    }
}";

        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            ["Web/Home/View/Hello/Plain.cshtml"] = "<p>Plain @Model</p>",
            ["Web/Home/View/Hello/Typed.cshtml"] = "@model ViewProbe.Web.Home.Greeting\n@foreach (var i in Model.Items) {<i>@i.Name</i>}",
        };
    }

    /// <summary>
    /// In the same "Global state" collection as StartupTests, so xUnit never runs these tests in
    /// parallel with those.
    /// </summary>
    [Collection("Global state")]
    public class ViewTests
    {
        private readonly AppHost host;

        public ViewTests(AppHost host)
        {
            this.host = host;
        }

        [Fact]
        public void TextTemplateRendersAModelOfTheModulesOwnType()
        {
            // The Template action builds a StringTemplate<Greeting> inside the module and returns
            // its output as content, with one b element per item.
            Assert.Equal("<b>a</b><b>b</b>", host.Get("/Home/Hello/Template"));
        }

        [Fact]
        public void ModuleViewsUnderModulesRenderTheirOwnModel()
        {
            // The trailing segment fills the optional {id?} of the area route, and Plain passes it
            // to the view as its model string.
            Assert.Equal("<p>Plain abc</p>", host.Get("/Home/Hello/Plain/abc"));
            // Typed renders the controller's static Greeting, so both items appear in array order.
            Assert.Equal("<i>a</i><i>b</i>", host.Get("/Home/Hello/Typed"));
        }
    }
}
