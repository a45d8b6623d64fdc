/*
 * Checks three template forms. The first is a string template bound to a model. The second is a
 * template compiled against a custom base class whose methods it can call. The third is a
 * file-backed template whose rendered output follows later edits to the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Rhythm.Text;
using Rhythm.Text.Templating;
using Xunit;

namespace Rhythm.Tests
{
    public class TemplateTests
    {
        public class M
        {
            public string Name { get; set; }
        }

        public class MyBase : TemplateBase<M>
        {
            public string Shout(string s) => s.ToUpperInvariant();
        }

        [Fact]
        public void StringTemplateRendersModel()
        {
            var tpl = new StringTemplate<M>((StringContent)"Hello @Model.Name!");

            Assert.Equal("Hello World!", tpl.Render(new M { Name = "World" }));
        }

        [Fact]
        public void TemplateUsesMembersOfItsBaseType()
        {
            var def = new TemplateDef { Code = (StringContent)"@model M\n@Shout(Model.Name) <a href=\"@Model.Name\">x</a>" };
            var tpl = TemplateUtility2.Compile<MyBase, M>(def);

            // The @model line renders nothing except its trailing newline. @Shout calls the base
            // class method, and the attribute value is written as given.
            Assert.Equal("\nWORLD <a href=\"World\">x</a>", tpl.Render(new M { Name = "World" }));
            // A reference to a member that M lacks fails when the template is compiled, as a
            // TemplateException, rather than when it is rendered.
            Assert.Throws<TemplateException>(() => TemplateUtility2.Compile<MyBase, M>(new TemplateDef { Code = (StringContent)"@Model.Missing" }));
        }

        [Fact]
        public void VolatileTemplateRenderFollowsTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cshtml");
            File.WriteAllText(file, "Hi @Model.Name");
            try
            {
                using (var content = new FileBasedVolatileString(file))
                {
                    // The render receives both the changing content and the function that compiles
                    // it into a template.
                    var tpl = new VolatileTemplateRender<M>(content, TemplateCompilerUtility.Compile<M>);
                    var model = new M { Name = "Ann" };
                    Assert.Equal("Hi Ann", tpl.Render(model));

                    File.WriteAllText(file, "Bye @Model.Name");
                    var watch = Stopwatch.StartNew();
                    // The edit reaches the template after a delay, so rendering is retried for up
                    // to five seconds instead of being asserted right after the write.
                    while (tpl.Render(model) != "Bye Ann" && watch.Elapsed < TimeSpan.FromSeconds(5))
                        Thread.Sleep(50);

                    Assert.Equal("Bye Ann", tpl.Render(model));
                }
            }
            finally
            {
                // Removes the temporary file even when an assertion fails.
                File.Delete(file);
            }
        }
    }
}
