/*
 * Looks up the text for a key, in the culture taken from a context, a Culture or a CultureInfo, or
 * with none given. Each form has an overload that also takes arguments.
 */
namespace Rhythm.Globalization
{
    public interface ILocalizationProvider
    {
        string Localize(IContext context, string key);

        string Localize(IContext context, string key, params object[] args);

        string Localize(Culture culture, string key);

        string Localize(Culture culture, string key, params object[] args);

        string Localize(System.Globalization.CultureInfo culture, string key);

        string Localize(System.Globalization.CultureInfo culture, string key, params object[] args);

        string Localize(string key);

        string Localize(string key, params object[] args);
    }
}
