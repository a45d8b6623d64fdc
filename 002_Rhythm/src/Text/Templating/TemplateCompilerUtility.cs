using System;
using Rhythm.Text.Templating;

namespace Rhythm.Text.Templating
{
    public static class TemplateCompilerUtility
    {
        public static ITemplateRender<object> Compile(string source)
        {

            return null;
        }

        public static ITemplateRender<TModel> Compile<TModel>(string source)
        {
            return null;
        }



        /// <summary>
        /// T needs a public parameterless constructor. The initializer is optional.
        /// </summary>
        public static TemplateDescription<T> WithBaseType<T>(Action<T> inializer = null) where T : TemplateBase, new()
        {
            return null;
        }

    }

    public class TemplateDescription<T> where T : TemplateBase, new()
    {
    }
}
