namespace Rhythm.Text.Templating
{
    /// <summary>
    /// A template instance; the renderer sets Model before running it.
    /// </summary>
    public interface ITemplate<TModel>
    {
        TModel Model { get; set; }
    }
}
