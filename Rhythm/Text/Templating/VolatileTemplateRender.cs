/*
 * A render that rebuilds itself from a FileBasedVolatileString whenever that string changes,
 * through the builder delegate.
 */
using System;
using System.Text;

using static System.Text.Encoding;
namespace Rhythm.Text.Templating
{
    public class VolatileTemplateRender<TModel> : ITemplateRender<TModel>
    {
        private ITemplateRender<TModel> render;
        private Func<string, ITemplateRender<TModel>> builder;
        private FileBasedVolatileString vs;
        public VolatileTemplateRender(FileBasedVolatileString vs, Func<string, ITemplateRender<TModel>> builder)
        {
            this.vs = vs;
            this.builder = builder;
            // Subscribes before the first build; each Changed event then swaps in a newly built
            // render.
            vs.Changed += Vs_Changed;

            render = builder(vs.Content);
        }

        private void Vs_Changed(object sender, StringContentChangedEventArgs e)
        {
            var newContent = e.NewContent;
            // A change without new text keeps the current render.
            if (newContent == null)
                return;

            render = builder(newContent);
        }

        public string SourceCode => render.SourceCode;

        public string Render(TModel model) => render.Render(model);
    }
}
