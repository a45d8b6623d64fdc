/*
 * Compiles a TemplateDef into a render. It checks that code is present, adds the default
 * namespaces and assemblies (both empty here) before the definition's own, and strips a leading
 * "@model" line. It then compiles through a TemplateDescription whose initializer does nothing.
 */
using System;
using System.Linq;

namespace Rhythm.Text.Templating
{
    public class TemplateUtility2
    {
        public static ITemplateRender<TModel> Compile<TModel>(TemplateDef rz)
        {
            return Compile<TemplateBase<TModel>, TModel>(rz);

        }

        public static ITemplateRender<TModel> Compile<TBaseType, TModel>(TemplateDef rz) where TBaseType : TemplateBase<TModel>, new()
        {
            if (rz == null)
                throw new ArgumentNullException(nameof(rz));
            if (rz.Code == null)
                throw new ArgumentException("The template has no code.", nameof(rz));

            var namespaces = defaultNamespaces.Concat(rz.Namespaces ?? Array.Empty<string>());
            var assemblies = defaultAssemblies.Concat(rz.Assemblies ?? Array.Empty<string>());

            // Content is read here, so lazy code is loaded at compile time, and later changes to
            // it do not affect this render.
            return CreateDefault<TBaseType>().Compile<TModel>(GetCode(rz.Code.Content), namespaces, assemblies, rz);
        }

        private static string[] defaultNamespaces = new string[] { };
        private static string[] defaultAssemblies = new string[] { };

        private static string GetCode(string code)
        {
            if (code == null)
                throw new ArgumentNullException(nameof(code));

            // Drops the text before the first newline but keeps the '\n'. Example: "@model
            // Foo\nHi" becomes "\nHi".
            if (code.StartsWith("@model ", StringComparison.Ordinal))
                code = code.Substring(code.IndexOf('\n'));
            return code;
        }

        private static TemplateDescription<TTemplate> CreateDefault<TTemplate>()
            where TTemplate : TemplateBase, new()
        {
            return TemplateCompilerUtility.WithBaseType<TTemplate>(OnInit);
        }

        private static void OnInit<TTemplate>(TTemplate tpl)
                                where TTemplate : TemplateBase
        {
        }
    }
}
