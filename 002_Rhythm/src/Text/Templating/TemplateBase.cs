namespace Rhythm.Text.Templating
{
    /// <summary>
    /// A non-generic base lets constraints accept a template of any model type.
    /// </summary>
    public class TemplateBase
    {
    }

    public class TemplateBase<TModel> : TemplateBase, ITemplate<TModel>
    {
        public TModel Model { get; set; }
    }
}
