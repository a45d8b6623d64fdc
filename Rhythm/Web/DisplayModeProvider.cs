namespace Rhythm.Web
{
    /// <summary>
    /// The display modes a view lookup may try (such as a mobile variant). ViewFinder only keeps
    /// one; no mode is applied to the paths it checks.
    /// </summary>
    public class DisplayModeProvider
    {
    }
}
