/*
 * Tests culture selection and text lookup for a module named LocaleModule, whose C# source and
 * per-culture JSON text files LocaleModuleSource holds as data. LocalizationTests reaches that
 * module's types through AppHost.ModuleType and its /locale/hello endpoint through host.Url. It
 * then checks which culture a request resolves to and which text each type finds. The texts are
 * split so that lookups must fall back: Other has no file, ja-JP has only shared texts, Welcomer
 * adds Bye over its base Greeter, and Greeter's Welcome entry is a template that takes an
 * argument.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Rhythm.Globalization;
using Xunit;

namespace Rhythm.Tests
{
    public static class LocaleModuleSource
    {
        public const string Name = "LocaleModule";

        /// <summary>
        /// Welcomer derives from Greeter so lookups can be checked along an inheritance chain. The
        /// handler asks Greeter for Hello, which no Greeter file defines, so the answer must come
        /// from _Shared.json.
        /// </summary>
        public const string Source = @"
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Rhythm;
using Rhythm.Globalization;
using Rhythm.Startup;
using Rhythm.Web;
namespace LocaleModule
{
    public class Greeter
    {
    }

    public class Other
    {
    }

    public class Welcomer : Greeter
    {
    }

    public static class LocaleStartupEventProcessor
    {
        // Answers /locale/hello with the Hello text in the request's culture.
        public static void On(Begin<InitComponent<AreaCollection>> @event)
        {
            @event.Event.Component.Routes.MapGet(""locale/hello"", context =>
                context.Response.WriteAsync(LocalizationHelper.For<Greeter>().L(context.WorkContext(), ""Hello"")));
        }
    }
}";

        /// <summary>
        /// Keys follow Resource/Localization/{culture}/String/{file}.json. The tests expect
        /// _Shared.json texts to reach any type, and a file named after a full type name to add
        /// texts for that type.
        /// </summary>
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            ["Resource/Localization/en-US/String/_Shared.json"] = "{ \"Items\": { \"Hello\": \"Hello\" } }",
            ["Resource/Localization/zh-CN/String/_Shared.json"] = "{ \"Items\": { \"Hello\": \"你好\" } }",
            ["Resource/Localization/ja-JP/String/_Shared.json"] = "{ \"Items\": { \"Hello\": \"こんにちは\" } }",
            ["Resource/Localization/en-US/String/LocaleModule.Greeter.json"] = Welcome("Welcome"),
            ["Resource/Localization/zh-CN/String/LocaleModule.Greeter.json"] = Welcome("欢迎"),
            ["Resource/Localization/en-US/String/LocaleModule.Welcomer.json"] = "{ \"Items\": { \"Bye\": \"Bye\" } }",
        };

        private static string Welcome(string text)
        {
            // The text is placed into the JSON literal unescaped, so it must not contain a quote
            // or backslash. $type makes the entry a template, so Welcome("Welcome") given the
            // argument Ann renders "Welcome, Ann!".
            return "{ \"Items\": { \"Welcome\": { \"$type\": \"Rhythm.Globalization.Templating.TemplateLocalizationDef, Rhythm\", \"Template\": \"" + text + ", @Model.Arguments[0]!\" } } }";
        }
    }

    /// <summary>
    /// xUnit runs tests in the same collection one after another rather than in parallel, and they
    /// share the collection's fixture.
    /// </summary>
    [Collection("Global state")]
    public class LocalizationTests
    {
        private readonly AppHost host;
        private readonly LocalizationHelper greeter;

        /// <summary>
        /// xUnit supplies the running host from the collection fixture and builds a new instance
        /// for each test, so greeter is looked up again per test.
        /// </summary>
        public LocalizationTests(AppHost host)
        {
            this.host = host;
            greeter = LocalizationHelper.For(AppHost.ModuleType("LocaleModule", "LocaleModule.Greeter"));
        }

        /// <summary>
        /// Rows give query, cookie, Accept-Language and expected body. The query's !lang beats the
        /// cookie (row four), and the cookie beats Accept-Language (row two). Accept-Language alone
        /// picks its first culture (row three), and fr-FR, which has no texts, yields the English
        /// Hello (row five).
        /// </summary>
        [Theory]
        [InlineData("?!lang=zh-CN", null, null, "你好")]
        [InlineData("", "zh-CN", "en-US", "你好")]
        [InlineData("", null, "zh-CN,en;q=0.8", "你好")]
        [InlineData("?!lang=en-US", "zh-CN", "zh-CN", "Hello")]
        [InlineData("", null, "fr-FR, en-US;q=0.5", "Hello")]
        public async Task RequestCultureComesFromQueryThenCookieThenAcceptLanguage(string query, string cookie, string acceptLanguage, string expected)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Get, host.Url("/locale/hello" + query)))
            {
                // The cookie is named !lang, the same key the query string uses.
                if (cookie != null) request.Headers.Add("Cookie", "!lang=" + cookie);
                // TryAddWithoutValidation sends lists with q weights exactly as written, without
                // the header parser.
                if (acceptLanguage != null) request.Headers.TryAddWithoutValidation("Accept-Language", acceptLanguage);
                var response = await client.SendAsync(request);
                // The body is exactly the looked-up text, so comparing it whole checks which
                // culture was chosen.
                Assert.Equal(expected, await response.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public void SharedTextsReachTypesWithoutAFileOfTheirOwn()
        {
            // Files has no file for Other in any culture, so the zh-CN Hello can only come from
            // _Shared.json.
            var other = LocalizationHelper.For(AppHost.ModuleType("LocaleModule", "LocaleModule.Other"));
            Assert.Equal("你好", other.L(Culture.GetCulture("zh-CN"), "Hello"));
            // ja-JP has _Shared.json and no type file.
            Assert.Equal("こんにちは", greeter.L(Culture.GetCulture("ja-JP"), "Hello"));

            // A type of an assembly without texts reaches both of its translated bases.
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("LocaleDynamic"), AssemblyBuilderAccess.Run);
            // Run access keeps the assembly in memory only. The assertions expect Bye from
            // Welcomer's file and Welcome from Greeter's file two levels up.
            var puppy = assembly.DefineDynamicModule("LocaleDynamic").DefineType("Puppy", TypeAttributes.Public,
                AppHost.ModuleType("LocaleModule", "LocaleModule.Welcomer")).CreateType();
            var texts = LocalizationHelper.For(puppy);
            Assert.Equal("Bye", texts.L(Culture.GetCulture("en-US"), "Bye"));
            Assert.Equal("Welcome, Ann!", texts.L(Culture.GetCulture("en-US"), "Welcome", "Ann"));
        }

        [Fact]
        public void TemplatedEntryRendersItsArgumentsInTheGivenCulture()
        {
            // The same key resolves per culture, because the zh-CN and en-US Greeter files each
            // hold their own template. Hello in zh-CN still comes from _Shared.json.
            Assert.Equal("欢迎, Ann!", greeter.L(Culture.GetCulture("zh-CN"), "Welcome", "Ann"));
            Assert.Equal("Welcome, Ann!", greeter.L(Culture.GetCulture("en-US"), "Welcome", "Ann"));
            Assert.Equal("你好", greeter.L(Culture.GetCulture("zh-CN"), "Hello"));
        }
    }
}
