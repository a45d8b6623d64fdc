using System.Reflection;

namespace Rhythm.Globalization
{
    /// <summary>
    /// The localization of one module assembly, by culture.
    /// </summary>
    public struct AssemblyLocalizationGroup
    {
        public Assembly Assembly { get; set; }

        public CultureLocalization[] CultureLocalizations { get; set; }
    }

    /// <summary>
    /// The shared texts and the per-type texts of one culture.
    /// </summary>
    public class CultureLocalization
    {
        public Culture Culture { get; set; }

        public AssemblyLocalization? AssemblyLocalization { get; set; }

        public TypeLocalization[] TypeLocalizations { get; set; }
    }
}
