using System;

namespace Rhythm.Text.Templating
{
    public class TemplateUtility2
    {
        public static ITemplateRender<TModel> Compile<TModel>(TemplateDef rz)
        {
            // Uses TemplateBase<TModel> as the default base type.
            return Compile<TemplateBase<TModel>, TModel>(rz);

        }

        public static ITemplateRender<TModel> Compile<TBaseType, TModel>(TemplateDef rz) where TBaseType : TemplateBase<TModel>, new()
        {
            return null;
        }

        private static string[] defaultNamespaces = new string[] { };
        private static string[] defaultAssemblies = new string[] { };

        private static string GetCode(string code)
        {
            if (code == null)
                throw new ArgumentNullException(nameof(code));

            // A leading "@model " line is cut off, keeping its newline: "@model Foo\nHi" becomes
            // "\nHi". With no newline, Substring throws ArgumentOutOfRangeException.
            if (code.StartsWith("@model ", StringComparison.Ordinal))
                code = code.Substring(code.IndexOf('\n'));
            return code;
        }

        private static TemplateDescription<TTemplate> CreateDefault<TTemplate>()
            where TTemplate : TemplateBase, new()
        {
            return null;
        }

        private static void OnInit<TTemplate>(TTemplate tpl)
                                where TTemplate : TemplateBase
        {
        }
    }
}
