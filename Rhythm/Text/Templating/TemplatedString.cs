/*
 * A string whose content is a template rendered with one model; rendering happens on the first
 * Content read and the result is cached.
 */
using Rhythm.IO;

namespace Rhythm.Text.Templating
{
    public class TemplatedString<TModel> : IStringContent
    {
        private TModel model;
        private StringTemplate<TModel> tpl;
        public TemplatedString(string tpl, TModel model) : this(new StringTemplate<TModel>((StringContent)tpl), model)
        {

        }

        public TemplatedString(IStringContent tpl, TModel model) : this(new StringTemplate<TModel>(tpl), model)
        {
        }

        public TemplatedString(StringTemplate<TModel> tpl, TModel model)
        {
            this.tpl = tpl;

            this.model = model;
        }

        string cachedContent;
        public string Content
        {
            get
            {
                // null marks "not yet rendered", so a render that returns null runs again on the
                // next read.
                if (cachedContent == null)
                {
                    cachedContent = this.tpl.Render(model);
                }

                return cachedContent;
            }
        }

    }
}
