/*
 * Chooses a request's culture. The languages from the Accept-Language header, with a "!lang" query
 * or cookie value put in front, are stripped of their ";q=" parts and tried in order. The first
 * one that parses as a culture and has resources for the given type in the LocalizationManager
 * wins. Null means no listed language qualified.
 */
using Microsoft.AspNetCore.Http;
using System;


namespace Rhythm.Globalization
{
    public class LocalizationUtility
    {
        public static Culture GetLang(HttpRequest request,
            LocalizationManager lm,
            Type globalLocalizationType)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (lm == null)
            {
                throw new ArgumentNullException("lm");
            }
            if (globalLocalizationType == null)
            {
                throw new ArgumentNullException("globalLocalizationType");
            }
            var userLanguages = GetUserLanguages(request);
            return GetLang(lm, globalLocalizationType, userLanguages);
        }
        public static Culture GetLang(LocalizationManager lm,
            Type globalLocalizationType,
            string[] userLanguages)
        {
            if (lm == null)
            {
                throw new ArgumentNullException("lm");
            }
            if (globalLocalizationType == null)
            {
                throw new ArgumentNullException("globalLocalizationType");
            }

            if (userLanguages == null || userLanguages.Length == 0)
            {
                return null;
            }
            // Entries are tried in the order they appear; q weights are dropped, not used for
            // sorting, so "en;q=0.5,fr" tries en before fr.
            int n = userLanguages.Length;
            for (int i = 0; i < n; i++)
            {
                var lang = FormatLang(userLanguages[i]);
                if (!string.IsNullOrEmpty(lang))
                {
                    Culture culture = null;
                    // Names that CultureInfo does not recognise throw and are skipped, so the
                    // search goes on instead of ending.
                    try
                    {
                        culture = Culture.GetCulture(lang);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    if (HasLang(culture, lm,globalLocalizationType))
                    {
                        return culture;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 去除 zh-CN;Q=0.8 后的 0.8 虽然可能会导致丢失语言区域信息，但也足够应付了
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        private static string FormatLang(string lang)
        {
            // For example, "en;q=0.8" becomes "en", while "zh-CN" has no semicolon and is returned
            // unchanged.
            var index = lang.IndexOf(';');
            if (index != -1 )
            {
                lang = lang.Substring(0, index);
            }

            return lang;
        }


        /// <summary>
        /// Only validates its arguments; the answer comes from LocalizationManager.Has for the
        /// culture and type.
        /// </summary>
        public static bool HasLang(Culture culture, LocalizationManager lm,Type globalLocalizationType)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            if (lm == null)
            {
                throw new ArgumentNullException("lm");
            }
            if (globalLocalizationType == null)
            {
                throw new ArgumentNullException("globalLocalizationType");
            }
            return lm.Has(culture, globalLocalizationType);
        }

        /// <summary>
        /// The query value wins over the cookie, and only one of them is added. For example, header
        /// "zh-CN,en;q=0.8" with ?!lang=fr gives ["fr", "zh-CN", "en;q=0.8"].
        /// </summary>
        public static string[] GetUserLanguages(HttpRequest request)
        {
            // ASP.NET Core gives the header as one comma-joined value: "zh-CN,en;q=0.8".
            var langs = request.Headers["Accept-Language"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            var request_lang = request.Query["!lang"];
            if (!string.IsNullOrEmpty(request_lang))
            {
                return Copy(langs, request_lang);
            }
            if (request.Cookies.TryGetValue("!lang", out var cookieLang) && !string.IsNullOrEmpty(cookieLang))
            {
                return Copy(langs, cookieLang);
            }
            return langs;
        }

        /// <summary>
        /// Puts requestLang first and the header entries after it. A missing header splits into an
        /// empty array, which gives just [requestLang].
        /// </summary>
        private static string[] Copy(string[] userLanguages,string requestLang)
        {
            if (userLanguages == null || userLanguages.Length == 0)
            {
                return new string[] { requestLang };
            }
            var langs = new string[userLanguages.Length + 1];
            langs[0] = requestLang;
            Array.Copy(userLanguages, 0, langs, 1, userLanguages.Length);
            return langs;
        }
    }
}
