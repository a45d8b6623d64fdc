namespace Rhythm.Text.Templating
{
    /// <summary>
    /// A compiled template. SourceCode is the C# generated from the template text.
    /// </summary>
    public interface ITemplateRender<in TModel>
    {
        string SourceCode { get; }

        string Render(TModel model);
    }
}
