/*
 * Compiles Razor-style template text into a render for a model type. WithBaseType picks the
 * generated class's base and an optional initializer, which are passed with the compiled type to
 * CompiledTemplateRender. The plain Compile overloads use TemplateBase<TModel> as the base.
 */
using System;
using System.Collections.Generic;
using Rhythm.Text.Templating;

namespace Rhythm.Text.Templating
{
    public static class TemplateCompilerUtility
    {
        public static ITemplateRender<object> Compile(string source)
        {

            return Compile<object>(source);
        }

        public static ITemplateRender<TModel> Compile<TModel>(string source)
        {
            return WithBaseType<TemplateBase<TModel>>().Compile<TModel>(source);
        }



        public static TemplateDescription<T> WithBaseType<T>(Action<T> inializer = null) where T : TemplateBase, new()
        {
            return new TemplateDescription<T>(inializer);
        }

    }

    public class TemplateDescription<T> where T : TemplateBase, new()
    {
        private readonly Action<T> initializer;

        internal TemplateDescription(Action<T> initializer)
        {
            this.initializer = initializer;
        }

        /// <summary>
        /// T must be a template of TModel, as TemplateBase&lt;TModel&gt; and its subclasses are.
        /// </summary>
        public ITemplateRender<TModel> Compile<TModel>(string source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // The source is wrapped in a fixed StringContent so that compile errors can report the
            // template.
            return Compile<TModel>(source, null, null, new TemplateDef() { Code = (StringContent)source });
        }

        /// <summary>
        /// def is only attached to a TemplateException; code is compiled as given.
        /// </summary>
        internal ITemplateRender<TModel> Compile<TModel>(string code, IEnumerable<string> namespaces, IEnumerable<string> assemblies, TemplateDef def)
        {
            // This check runs before compilation, so a base type that is not a template of TModel
            // fails without calling the compiler.
            if (!typeof(ITemplate<TModel>).IsAssignableFrom(typeof(T)))
                throw new InvalidOperationException(typeof(T) + " is not a template of " + typeof(TModel) + ".");

            // Null namespace or assembly lists become empty ones; the compiler also returns the
            // generated source through sourceCode, which the render keeps.
            Type type = RazorTemplateCompiler.Compile(code, typeof(T), typeof(TModel), namespaces ?? Array.Empty<string>(), assemblies ?? Array.Empty<string>(), def, out string sourceCode);

            return new CompiledTemplateRender<T, TModel>(type, sourceCode, initializer);
        }
    }
}
