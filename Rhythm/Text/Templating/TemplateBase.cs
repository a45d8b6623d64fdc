using System.Text;
using System.Threading.Tasks;

namespace Rhythm.Text.Templating
{
    /// <summary>
    /// A non-generic base lets constraints accept a template of any model type.
    /// </summary>
    public class TemplateBase
    {
        private readonly StringBuilder output = new StringBuilder();
        private string attributeSuffix;

        /// <summary>
        /// Overridden by the generated class with the template body.
        /// </summary>
        public virtual Task ExecuteAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Text templates are not HTML: values are written as they are, without encoding, and null
        /// writes nothing.
        /// </summary>
        protected virtual void Write(object value)
        {
            output.Append(value?.ToString());
        }

        protected virtual void WriteLiteral(string literal)
        {
            output.Append(literal);
        }

        /// <summary>
        /// An attribute with code in its value, such as href="@x", is written back as it was
        /// typed, with the values in place of the code.
        /// </summary>
        protected virtual void BeginWriteAttribute(string name, string prefix, int prefixOffset, string suffix, int suffixOffset, int attributeValuesCount)
        {
            output.Append(prefix);
            attributeSuffix = suffix;
        }

        protected virtual void WriteAttributeValue(string prefix, int prefixOffset, object value, int valueOffset, int valueLength, bool isLiteral)
        {
            output.Append(prefix);
            output.Append(value?.ToString());
        }

        protected virtual void EndWriteAttribute()
        {
            output.Append(attributeSuffix);
            attributeSuffix = null;
        }

        /// <summary>
        /// Runs the template body to the end and returns all that it wrote.
        /// </summary>
        internal string Execute()
        {
            ExecuteAsync().GetAwaiter().GetResult();
            return output.ToString();
        }
    }

    public class TemplateBase<TModel> : TemplateBase, ITemplate<TModel>
    {
        public TModel Model { get; set; }
    }
}
