using System;
using System.IO;
using Microsoft.AspNetCore.Http;
using Rhythm.Globalization;
using Rhythm.Modular;
using Xunit;

namespace Rhythm.Tests
{
    [Collection("Global state")]
    public class LocalizationTests
    {
        private static readonly Lazy<LocalizationManager> Manager = new Lazy<LocalizationManager>(Initialize);

        public LocalizationTests()
        {
            LocalizationManager.Instance = Manager.Value;
        }

        [Theory]
        [InlineData("?!lang=zh-CN", null, null, "你好")]
        [InlineData("", "zh-CN", "en-US", "你好")]
        [InlineData("", null, "zh-CN,en;q=0.8", "你好")]
        [InlineData("?!lang=en-US", "zh-CN", "zh-CN", "Hello")]
        [InlineData("", null, "fr-FR, en-US;q=0.5", "Hello")]
        public void RequestCultureComesFromQueryThenCookieThenAcceptLanguage(string query, string cookie, string acceptLanguage, string expected)
        {
            var http = new DefaultHttpContext();
            http.Request.QueryString = new QueryString(query);
            if (cookie != null) http.Request.Headers.Cookie = "!lang=" + cookie;
            if (acceptLanguage != null) http.Request.Headers.AcceptLanguage = acceptLanguage;
            using (var context = new WorkContext { HttpContext = http })
            {
                Assert.Equal(expected, LocalizationHelper.For<LocalizationTests>().L(context, "Hello"));
            }
        }

        [Fact]
        public void TemplatedEntryRendersItsArgumentsInTheGivenCulture()
        {
            var helper = LocalizationHelper.For<LocalizationTests>();

            Assert.Equal("欢迎, Ann!", helper.L(Culture.GetCulture("zh-CN"), "Welcome", "Ann"));
            Assert.Equal("Welcome, Ann!", helper.L(Culture.GetCulture("en-US"), "Welcome", "Ann"));
            Assert.Equal("你好", helper.L(Culture.GetCulture("zh-CN"), "Hello"));
        }

        private static LocalizationManager Initialize()
        {
            var root = Path.Combine(Path.GetTempPath(), "rhythm-localization-" + Guid.NewGuid().ToString("N"));
            var module = Path.Combine(root, "Modules", "Test");
            WriteStrings(module, "en-US", "Hello", "Welcome");
            WriteStrings(module, "zh-CN", "你好", "欢迎");
            ModuleManager.Modules = new[]
            {
                new ModuleInfo(new ModuleSetupInformation { Name = "Test", Directory = new DirectoryInfo(module) })
                {
                    EntryAssembly = typeof(LocalizationTests).Assembly
                }
            };

            var lm = new LocalizationManager();
            LocalizationStartup.InitializeAsync(null, lm).Wait();
            return lm;
        }

        private static void WriteStrings(string module, string culture, string hello, string welcome)
        {
            var dir = Directory.CreateDirectory(Path.Combine(module, "Resource", "Localization", culture, "String")).FullName;
            File.WriteAllText(Path.Combine(dir, "_Shared.json"), "{ \"Items\": { \"Hello\": \"" + hello + "\" } }");
            File.WriteAllText(Path.Combine(dir, typeof(LocalizationTests).FullName + ".json"),
                "{ \"Items\": { \"Welcome\": { \"$type\": \"Rhythm.Globalization.Templating.TemplateLocalizationDef, Rhythm\", \"Template\": \"" + welcome + ", @Model.Arguments[0]!\" } } }");
        }
    }
}
