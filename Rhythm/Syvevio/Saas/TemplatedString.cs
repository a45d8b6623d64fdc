/*
 * Wraps a Razor-style template and a fixed model. The constructor compiles the template against
 * the model type's assembly. Content renders it once and caches the text.
 */
using Rhythm;
using Rhythm.Text;
using Rhythm.Text.Templating;
using System;
using System.Reflection;

namespace Syvevio.Saas
{
    /// <summary>
    /// 使用 Razor Template 格式的模板文本
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class TemplatedString<TModel> : IStringContent
    {
        private TemplateDef def;
        private TModel model;
        private Lazy<ITemplateRender<TModel>> tpl;
        private string _content;

        public StringContent Template { get; private set; }

        public TemplatedString(StringContent tpl, TModel model)
        {
            this.Template = tpl;
            this.model = model;

            this.def = new TemplateDef() {
                Code = this.Template,
                Assemblies = new[] { typeof(TModel).Assembly.Location },
            };

            // The Lazy is forced right below, so compilation and its errors happen in the
            // constructor rather than on the first Content read.
            this.tpl = new Lazy<ITemplateRender<TModel>>(() => TemplateUtility2.Compile<TModel>(def), isThreadSafe: true);

            //预加载
            this.tpl.Value.ToString();
        }


        public string Content
        {
            get
            {
                // A null render result is not cached, so it is rendered again on the next read.
                // The model is always the one given at construction.
                if (_content == null)
                {
                    _content = tpl.Value.Render((TModel)this.model);
                }

                return _content;
            }
        }


    }
}
