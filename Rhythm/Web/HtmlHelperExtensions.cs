/*
 * Writes numbers and characters into views as unencoded HTML using the invariant culture. This
 * keeps output stable whatever the thread's culture is; for example, 1.5 keeps its dot instead of
 * becoming 1,5 under a culture that uses a decimal comma.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System.Globalization;

namespace Rhythm.Web
{
    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// Created once and shared by every overload, so all of them format the same way.
        /// </summary>
        static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;

        public static HtmlString Raw(this HtmlHelper html, int value)
        {
            return new HtmlString(value.ToString(invariantCulture));
        }
        public static HtmlString Raw(this HtmlHelper html, long value)
        {
            return new HtmlString(value.ToString(invariantCulture));
        }
        public static HtmlString Raw(this HtmlHelper html, double value)
        {
            return new HtmlString(value.ToString(invariantCulture));
        }
        public static HtmlString Raw(this HtmlHelper html, float value)
        {
            return new HtmlString(value.ToString(invariantCulture));
        }
        public static HtmlString Raw(this HtmlHelper html, char value)
        {
            return new HtmlString(value.ToString(invariantCulture));
        }
    }
}
