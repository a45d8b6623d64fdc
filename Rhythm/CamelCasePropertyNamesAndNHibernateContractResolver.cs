/*
 * Writes property names in camel case on top of the NHibernate-aware resolver, while dictionary
 * keys keep their stored form. ToCamelCase lowercases the leading run of capitals and keeps the
 * rest, so only names that start with an uppercase letter change.
 */
using Newtonsoft.Json.Serialization;
using Rhythm;
using System;
using System.Globalization;
using System.Text;

#pragma warning disable 1591

public sealed class CamelCasePropertyNamesAndNHibernateContractResolver : NHibernateContractResolver
{
    protected override string ResolvePropertyName(string propertyName)
    {
        return ToCamelCase(propertyName);
    }
    protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
    {
        JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);

        // The identity resolver writes dictionary keys as they are, so a key "UserId" is not
        // turned into "userId".
        contract.DictionaryKeyResolver = propertyName => propertyName;

        return contract;
    }
    public static string ToCamelCase(string s)
    {
        if (string.IsNullOrEmpty(s) || !char.IsUpper(s[0]))
        {
            return s;
        }

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < s.Length; i++)
        {
            bool hasMore = i + 1 < s.Length;
            // Stops at a capital that is followed by a lowercase letter and keeps it and the rest.
            // "URLValue" gives u, r, l and then "Value", which is "urlValue". "ID" lowercases both
            // letters to "id".
            if (i != 0 && hasMore && !char.IsUpper(s[i + 1]))
            {
                sb.Append(s.Substring(i));
                break;
            }

            char c = char.ToLower(s[i], CultureInfo.InvariantCulture);
            sb.Append(c);
        }

        return sb.ToString();
    }
}

#pragma warning restore 1591
