/*
 * Console sample: Main compiles a one-line Razor template, renders it against an M1 model and then
 * waits for Enter.
 */
using Newtonsoft.Json;
using Rhythm.PostProcessTasks;
using Rhythm.Text.Templating;
using Rhythm.Text.Templating.Internals;
using System;

namespace RazorTemplates.Samples
{
    public class M1
    {
        public string Name { get; set; }
    }

    public class M2
    {
        public int Apples { get; set; }
    }

    class Program
    {
        static void Main()
        {
            SimpleTemplate();
            TemplateWithCustomNamespaces();
            System.Console.ReadLine();
        }

        public static void SimpleTemplate()
        {
            // With Name set to "world" the rendered output is "Hello world!".
            var tpl = TemplateCompilerUtility.Compile("Hello @Model.Name!");

            System.Console.WriteLine(tpl.Render(new M1() { Name = "world" }));

            // TemplateWithCustomNamespaces therefore runs twice per Main, once here and once from
            // Main.
            TemplateWithCustomNamespaces();
        }

        public static void TemplateWithCustomNamespaces()
        {

        }
    }
}
