namespace Rhythm.Globalization
{
    /// <summary>
    /// Produces the text of one localization entry.
    /// </summary>
    public interface ILocalizationHandler
    {
        void Initialize(string key);

        string Handle();

        string Handle(params object[] args);
    }
}
