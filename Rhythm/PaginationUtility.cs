/*
 * Rewrites a URL's query string to set page and page-size parameters. Each parameter is handled by
 * a regex that finds the name either bare (before & or at the end) or followed by "=value". Every
 * match is replaced with "name=value", and when nothing matches the pair is appended with ? or &.
 * The default names "page" and "pageSize" use prebuilt regexes, while other names get regexes
 * built on demand and kept in a shared cache. Numbers are formatted with the invariant culture, so
 * no thousands separators appear.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Rhythm {

    public static class PaginationUtility {

        /// <summary>
        /// Example of the third alternative: "list?page=3&amp;x=1" with page 5 matches "page=3",
        /// which stops at the &amp;, and becomes "list?page=5&amp;x=1".
        /// </summary>
        private static readonly Regex defaultPageRegex = new Regex(@"(?<page>page)&|(?<page>page)$|(?<page>page)=([^&])*", RegexOptions.Compiled);
        private static readonly Regex defaultPageSizeRegex = new Regex(@"(?<pageSize>pageSize)&|(?<pageSize>pageSize)$|(?<pageSize>pageSize)=([^&])*", RegexOptions.Compiled);
        private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Per-name regex cache for custom parameter names; a plain Dictionary, accessed only
        /// under a lock on itself, and the write below swallows any exception.
        /// </summary>
        private static readonly Dictionary<string, Regex> parameterRegexCache = new Dictionary<string, Regex>(10);

        /// <summary>
        /// A pageSize below 1 means only the page parameter is set. A null or empty name, or the
        /// default name itself, selects the prebuilt regex instead of the cache.
        /// </summary>
        public static string GetUrl(string url, string nameOfPageParam, string nameOfPageSizeParam, int page, int pageSize = -1) {
            if (pageSize < 1) {
                if (string.IsNullOrEmpty(nameOfPageParam) || nameOfPageParam == "page") {
                    return GetPage(url, page);
                } else {
                    return ReplaceParameter(url, nameOfPageParam, page);
                }
            }

            var url2 = string.IsNullOrEmpty(nameOfPageParam) || nameOfPageParam == "page"
                ? GetPage(url, page)
                : ReplaceParameter(url, nameOfPageParam, page);

            // The page size is applied to url2, which already carries the new page value, so both
            // edits end up in the result.
            return string.IsNullOrEmpty(nameOfPageSizeParam) || nameOfPageSizeParam == "pageSize"
                ? GetPageSize(url2, pageSize)
                : ReplaceParameter(url2, nameOfPageSizeParam, pageSize);
        }
        public static string SetPageParam(string url, int page, int pageSize = -1) {
            return GetUrl(url, page, pageSize);
        }

        public static string GetUrl(string url, int page, int pageSize = -1) {
            if (pageSize < 1) {
                return GetPage(url, page);
            } else {
                return GetPageSize(GetPage(url, page), pageSize);
            }
        }

        private static string GetPage(string url, int page) {
            bool isPageMatched = false;
            string pageString = page.ToString(culture);
            string url2 = defaultPageRegex.Replace(url, match => {
                isPageMatched = true;
                return "page" + "=" + pageString;
            });
            if (!isPageMatched) {
                // Appends with ? when the URL has no query yet and with & otherwise. For example,
                // "list" with page 2 becomes "list?page=2", and "list?x=1" becomes
                // "list?x=1&page=2".
                url2 += url2.IndexOf('?') == -1 ? "?page=" : "&page=";
                url2 += pageString;
            }
            return url2;
        }

        private static string GetPageSize(string url, int pageSize) {
            bool isPageSizeMatched = false;
            string pageSizeString = pageSize.ToString(culture);
            string url2 = defaultPageSizeRegex.Replace(url, match => {
                isPageSizeMatched = true;
                return "pageSize" + "=" + pageSizeString;
            });
            if (!isPageSizeMatched) {
                url2 += url2.IndexOf('?') == -1 ? "?pageSize=" : "&pageSize=";
                url2 += pageSizeString;
            }
            return url2;
        }

        /// <summary>
        /// Passing a regex skips the cache entirely, but the callers here never pass one.
        /// </summary>
        private static string ReplaceParameter(string url, string parameterName, int parameterValue, Regex regex = null) {

            if (regex == null) {
                lock (parameterRegexCache) {
                    if (!parameterRegexCache.TryGetValue(parameterName, out regex)) {
                        // The parameter name is inserted both as a group name and as literal text
                        // without escaping, so it must be valid in both places or the Regex
                        // constructor throws.
                        regex = new Regex(StringUtility.Format(@"(?<{0}>{0})&|(?<{0}>{0})$|(?<{0}>{0})=([^&])*", parameterName), RegexOptions.Compiled);
                        try {
                            // Once more than 1000 names are cached, the whole cache is dropped and
                            // refilled starting with this entry, which keeps the cache bounded.
                            if (parameterRegexCache.Count > 1000) {
                                parameterRegexCache.Clear();
                            }
                            parameterRegexCache[parameterName] = regex;
                        } catch { }
                    }
                }
            }
            bool parameterMatched = false;
            string valueString = parameterValue.ToString(culture);
            // Every match is replaced, so a name that appears twice in the URL gets the new value
            // in both places.
            string url2 = regex.Replace(url, match => {
                parameterMatched = true;
                return parameterName + "=" + valueString;
            });

            if (!parameterMatched) {
                url2 += url2.IndexOf('?') == -1 ? StringUtility.Format("?{0}=", parameterName) : StringUtility.Format("&{0}=", parameterName);
                url2 += valueString;
            }

            return url2;
        }
    }
}
