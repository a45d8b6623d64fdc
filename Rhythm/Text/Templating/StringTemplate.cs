/*
 * Wraps a compiled template render so that rendering a model gives a string; the IStringContent
 * constructor reads the code now and compiles it with TModel's assembly path as a reference.
 */
using Rhythm.IO;

namespace Rhythm.Text.Templating
{
    public class StringTemplate<TModel>
    {
        private ITemplateRender<TModel> tpl;
        public StringTemplate(ITemplateRender<TModel> template)
        {
            this.tpl = template;
        }

        public StringTemplate(IStringContent code)
        {
            TemplateDef define = new TemplateDef()
            {
                Code = code,
                Assemblies = new string[]
                {
                    typeof(TModel).Assembly.Location
                }
            };
            tpl = TemplateUtility2.Compile<TModel>(define);
        }

        public StringTemplate(TemplateDef def)
        {
            tpl = TemplateUtility2.Compile<TModel>(def);
        }

        /// <summary>
        /// The source generated by the compiler, not the template text that was given.
        /// </summary>
        public string Template => tpl.SourceCode;

        public string Render(TModel model) => tpl.Render(model);
    }
}
