namespace Rhythm.Text
{
    /// <summary>
    /// A piece of text, fixed or loaded on demand, such as the code of a template.
    /// </summary>
    public interface IStringContent
    {
        string Content { get; }
    }
}
