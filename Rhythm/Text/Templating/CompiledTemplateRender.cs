using System;

namespace Rhythm.Text.Templating
{
    /// <summary>
    /// Renders with a fresh instance of the generated template class each time, so renders do not
    /// share output or state.
    /// </summary>
    internal sealed class CompiledTemplateRender<TTemplate, TModel> : ITemplateRender<TModel>
        where TTemplate : TemplateBase
    {
        private readonly Type templateType;
        private readonly Action<TTemplate> initializer;

        public CompiledTemplateRender(Type templateType, string sourceCode, Action<TTemplate> initializer)
        {
            this.templateType = templateType;
            this.SourceCode = sourceCode;
            this.initializer = initializer;
        }

        public string SourceCode { get; }

        /// <summary>
        /// The model is set first, so the initializer can already read it.
        /// </summary>
        public string Render(TModel model)
        {
            var template = (TTemplate)Activator.CreateInstance(templateType);

            ((ITemplate<TModel>)template).Model = model;
            initializer?.Invoke(template);

            return template.Execute();
        }
    }
}
