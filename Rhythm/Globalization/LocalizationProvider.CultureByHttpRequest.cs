/*
 * Groups an assembly with a culture and the LocalizationInfo for that pair. The debugger display
 * shows all three properties, while ToString leaves out the culture.
 */
using System.Diagnostics;

namespace Rhythm.Globalization
{
    [DebuggerDisplay("Assembly = {Assembly},Culture = {Culture},Localization = {Localization}")]
    public struct AssemblyLocalization
    {
        public System.Reflection.Assembly Assembly
        {
            get;
            set;

        }

        public Culture Culture
        {
            get;
            set;
        }

        public LocalizationInfo Localization
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("Assembly = {0}, Localization = {1}", Assembly, Localization);
        }
    }


}
