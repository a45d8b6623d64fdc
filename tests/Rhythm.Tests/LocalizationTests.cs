using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Rhythm.Globalization;
using Xunit;

namespace Rhythm.Tests
{
    public static class LocaleModuleSource
    {
        public const string Name = "LocaleModule";

        public const string Source = @"
namespace LocaleModule
{
    public class Greeter
    {
    }
}";

        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            ["Resource/Localization/en-US/String/_Shared.json"] = "{ \"Items\": { \"Hello\": \"Hello\" } }",
            ["Resource/Localization/zh-CN/String/_Shared.json"] = "{ \"Items\": { \"Hello\": \"你好\" } }",
            ["Resource/Localization/en-US/String/LocaleModule.Greeter.json"] = Welcome("Welcome"),
            ["Resource/Localization/zh-CN/String/LocaleModule.Greeter.json"] = Welcome("欢迎"),
        };

        private static string Welcome(string text)
        {
            return "{ \"Items\": { \"Welcome\": { \"$type\": \"Rhythm.Globalization.Templating.TemplateLocalizationDef, Rhythm\", \"Template\": \"" + text + ", @Model.Arguments[0]!\" } } }";
        }
    }

    [Collection("Global state")]
    public class LocalizationTests
    {
        private readonly LocalizationHelper greeter;

        public LocalizationTests(AppHost host)
        {
            greeter = LocalizationHelper.For(AppHost.ModuleType("LocaleModule", "LocaleModule.Greeter"));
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
            using (var context = WorkContext.Create())
            {
                context.HttpContext = http;
                Assert.Equal(expected, greeter.L(context, "Hello"));
            }
        }

        [Fact]
        public void TemplatedEntryRendersItsArgumentsInTheGivenCulture()
        {
            Assert.Equal("欢迎, Ann!", greeter.L(Culture.GetCulture("zh-CN"), "Welcome", "Ann"));
            Assert.Equal("Welcome, Ann!", greeter.L(Culture.GetCulture("en-US"), "Welcome", "Ann"));
            Assert.Equal("你好", greeter.L(Culture.GetCulture("zh-CN"), "Hello"));
        }
    }
}
