/*
 * Translates keys through a LocalizationManager for one type. Each Localize overload first settles
 * on a Culture: taken from the context, converted from a CultureInfo, passed in directly, or read
 * from Culture.GetCurrentCulture. It then asks the manager to resolve that culture and type to a
 * Localization. On a miss the provider either throws or returns the key itself, formatted with any
 * arguments, depending on LocalizationConfig.ThrowErrorIfNotExists.
 */
using System.Globalization;
using System;

namespace Rhythm.Globalization
{
    static class LocalizationInternalUtility
    {

        /// <summary>
        /// Treats a group that has no assembly as the empty group.
        /// </summary>
        public static bool IsNull(this AssemblyLocalizationGroup l)
        {
            return l.Assembly == null;
        }
    }



    public class LocalizationConfig
    {
        public LocalizationConfig()
        {

        }
        /// <summary>
        /// Defaults to false, in which case unresolved keys fall back to the key text.
        /// </summary>
        public bool ThrowErrorIfNotExists { get; set; }

        /// <summary>
        /// Shared instance given to providers built with the two-argument constructor. They keep a
        /// reference to it, so changing its ThrowErrorIfNotExists later changes their behaviour,
        /// while assigning a new Default does not.
        /// </summary>
        public static LocalizationConfig Default { get; set; } = new LocalizationConfig();
    }

    public class LocalizationProvider
        : ILocalizationProvider
    {
        LocalizationConfig config;
        LocalizationManager lm;
        /// <summary>
        /// The type whose resources are looked up; it goes to every TryResolve call and into the
        /// error message.
        /// </summary>
        Type type;

        public LocalizationProvider(LocalizationManager lm, Type type) : this(lm, type, LocalizationConfig.Default) { }

        public LocalizationProvider(LocalizationManager lm, Type type, LocalizationConfig config)
        {
            if (lm == null)
            {
                throw new ArgumentNullException("lm");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            this.config = config;
            this.lm = lm;
            this.type = type;
        }

        #region ILocalizationProvider Members

        /// <summary>
        /// Uses the culture stored on the context, so one provider can serve contexts with
        /// different languages.
        /// </summary>
        public string Localize(IContext context, string key)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return Localize(context.Culture, key);
        }

        public string Localize(IContext context, string key, params object[] args)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return Localize(context.Culture, key, args);
        }

        public string Localize(Culture culture, string key)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            Localization lz;
            if (!lm.TryResolve(culture, type, out lz))
            {
                return this.Ex(culture, type, key);
            }
            return lz.Localize(key);
        }

        public string Localize(System.Globalization.CultureInfo culture, string key)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return Localize(Culture.GetCulture(culture), key);
        }

        /// <summary>
        /// Unlike the two-argument CultureInfo overload, this one does not reject a null culture. A
        /// null becomes a Culture with a null CultureInfo and name, which passes the null check
        /// below.
        /// </summary>
        public string Localize(System.Globalization.CultureInfo culture, string key, params object[] args)
        {
            return Localize(Culture.GetCulture(culture), key, args);
        }

        public string Localize(Culture culture, string key, params object[] args)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            Localization lz;
            if (!lm.TryResolve(culture, type, out lz))
            {
                return this.Ex(culture, type, key, args);
            }
            return lz.Localize(key, args);
        }


        /// <summary>
        /// Uses the static Culture.Default rather than a request's culture, so in a web request
        /// only the context overloads follow the caller's language.
        /// </summary>
        public string Localize(string key)
        {
            var culture = Culture.GetCurrentCulture();
            if (culture == null)
            {
                throw new InvalidOperationException("Can't get current culture.");
            }
            Localization lz;
            if (!lm.TryResolve(culture, type, out lz))
            {
                return this.Ex(culture, type, key);
            }
            return lz.Localize(key);
        }

        public string Localize(string key, params object[] args)
        {
            var culture = Culture.GetCurrentCulture();
            if (culture == null)
            {
                throw new InvalidOperationException("Can't get current culture.");
            }
            Localization lz;
            if (!lm.TryResolve(culture, type, out lz))
            {
                return this.Ex(culture, type, key, args);
            }
            return lz.Localize(key, args);
        }

        /// <summary>
        /// With throwing off, the key itself is the result: key "Title" with no resource file for
        /// the culture returns "Title".
        /// </summary>
        string Ex(Culture culture, Type type, string key)
        {
            if (config.ThrowErrorIfNotExists)
            {
                throw new InvalidOperationException("Could not localize '" + key + "' to culture '" + culture.Name + "' for Type '" + type.FullName + "', no specified localization Resource file");
            }
            return key;
        }

        /// <summary>
        /// The key doubles as the format string, so key "Hello {0}" with args [3] returns "Hello
        /// 3". A key with unbalanced braces makes string.Format throw FormatException.
        /// </summary>
        string Ex(Culture culture, Type type, string key, params object[] args)
        {
            if (config.ThrowErrorIfNotExists)
            {
                throw new InvalidOperationException("Could not localize '" + key + "' to culture '" + culture.Name + "' for Type '" + type.FullName + "', no specified localization Resource file");
            }
            return string.Format(key, args);
        }

        #endregion
    }
}
