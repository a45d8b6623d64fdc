/*
 * Reads one typed value under a key from an MVC value provider, which draws on sources such as
 * query, form and route. Each overload pair looks up the key, then passes the ValueProviderResult
 * to a converter. The converter takes only the first value, tries Utils.Convert.TryParse, and
 * falls back to System.Convert.ChangeType. A key with no values returns false, and a ChangeType
 * call that throws also returns false.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Http;
using System;
using static Rhythm.Utils;

namespace Rhythm.Web
{
    public static class ValueProviderUtility
    {
        public static bool TryGetValue<T>(this IValueProvider vp, string key, out T value)
        {
            if (vp == null)
            {
                throw new ArgumentNullException("vp");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            value = default(T);
            var v = vp.GetValue(key);
            return TryGetValue<T>(v, key, out value);
        }

        public static bool TryGetValue<T>(this ValueProviderResult v, string key, out T value)
        {
            value = default(T);
            // Zero values means the key was not found, and value stays default.
            if (v.Values.Count == 0)
            {
                return false;
            }
            var rawValue = v.FirstValue;
            // A null first value skips TryParse and goes straight to ChangeType.
            if (rawValue != null && Utils.Convert.TryParse<T>(rawValue, out value))
            {
                return true;
            }
            try
            {
                // For int, ChangeType turns "42" into 42; a string it cannot convert throws and is
                // reported as false.
                value = (T)System.Convert.ChangeType(rawValue, TypeTable<T>.Type);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Non-generic form for a type known only at run time. It does not null-check vp or key,
        /// and the bool result comes back boxed as object.
        /// </summary>
        public static object TryGetValue(this IValueProvider vp, Type valueType, string key, out object value)
        {
            value = null;
            var v = vp.GetValue(key);
            return TryGetValue(v, valueType, key, out value);
        }
        public static bool TryGetValue(this ValueProviderResult v, Type valueType, string key, out object value)
        {
            value = null;
            if (v.Values.Count == 0)
            {
                return false;
            }
            var rawValue = v.FirstValue;
            if (rawValue != null)
            {
                string rvs = rawValue;
                if (Utils.Convert.TryParse(valueType, rvs, out value))
                {
                    return true;
                }
            }
            try
            {
                value = System.Convert.ChangeType(rawValue, valueType);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
