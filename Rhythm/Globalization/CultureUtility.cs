/*
 * Builds a culture from each name in order and returns the first non-null one. An empty list
 * yields null, and a name that CultureInfo does not know makes CultureInfo.GetCultureInfo throw
 * out of the method.
 */
using System;

namespace Rhythm.Globalization
{
    public class CultureUtility : LocalizationUtility
    {
        public static Culture GetCulture(params string[] cultureNames)
        {
            if (cultureNames == null)
            {
                throw new ArgumentNullException("cultureNames");
            }
            int n = cultureNames.Length;
            for (int i = 0; i < n; i++)
            {
                var lang = Culture.GetCulture(cultureNames[i]);
                if (lang != null)
                {
                    return lang;
                }
            }
            return null;
        }
    }
}
