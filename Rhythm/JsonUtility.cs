/*
 * Central Json.NET configuration plus thin serialize and deserialize wrappers. Settings holds
 * three replaceable global presets, and every preset ignores reference loops. Default comes from
 * New(), with the NHibernate-aware resolver and ISO dates. Javascript has camel-case names and new
 * Date(...) output, and CamelCase has camel-case names and ISO dates. The ToJson and
 * SerializeObject wrappers read the preset at each call, so assigning a new one affects later
 * calls, and they return null for a null object. The deserialize wrappers do not use these
 * presets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Rhythm
{
    /// <summary>
    /// 基本 Json 操作封装
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// 提供估计
        /// </summary>
        public static class Converters
        {
            /// <summary>
            ///  要添加的格式
            /// </summary>
            public static readonly List<JsonConverter> Defaults = new List<JsonConverter>();
            /// <summary>
            /// 时间格式
            /// </summary>
            public static class Date
            {
                /// <summary>
                /// 将对象（如属性）序列化/反序列化为 ISO 8601 格式的字符串
                /// </summary>
                public static readonly IsoDateTimeConverter Iso = new IsoDateTimeConverter();
                /// <summary>
                /// 将 .NET 和 JavaScript 中的时间对象序列化/反序列化为 new Date(...) 格式的字符串（反序列化时会需要进行缓存）
                /// </summary>
                public static readonly JavaScriptDateTimeConverter JavaScript = new JavaScriptDateTimeConverter();
            }
        }
        /// <summary>
        /// Json 序列化方式
        /// </summary>
        public static class Settings
        {
            /// <summary>
            /// Replacing Default changes the output of ToJson and SerializeObject everywhere. The
            /// settings object is shared, so changing its members in place has the same global
            /// effect.
            /// </summary>
            public static JsonSerializerSettings Default
            {
                get => @default;
                set => @default = value;
            }

            public static CustomJsonSerializerSettings Javascript
            {
                get => javascript;
                set => javascript = value;
            }

            public static CustomJsonSerializerSettings CamelCase
            {
                get => camelCase;
                set => camelCase = value;
            }

            /// <summary>
            /// Nhibernate 会再对象上附加很多属性，这个时候不处理它就会导致出错
            /// </summary>
            public static readonly NHibernateContractResolver HibernateContractResolver = new NHibernateContractResolver();

            /// <summary>
            /// 驼峰形式
            /// </summary>
            public static readonly Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver CamelCasePropertyNamesContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();

            /// <summary>
            /// Not replaceable like the presets, and sets MissingMemberHandling.Ignore explicitly.
            /// It relies on HibernateContractResolver being declared above it. Static fields
            /// initialize in text order, so moving that field below would leave ContractResolver
            /// null here.
            /// </summary>
            public static readonly JsonSerializerSettings JsonSerializeUserType = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = Formatting.None,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                ContractResolver = HibernateContractResolver,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            /// <summary>
            /// 默认序列化方式
            /// </summary>
            private static JsonSerializerSettings @default = New();

            /// <summary>
            /// Each preset gets its own resolver instance. Javascript writes dates through the
            /// shared JavaScriptDateTimeConverter, giving new Date(...) values rather than ISO
            /// strings. AddConverter returns the same object, so the initializer result can be
            /// assigned directly.
            /// </summary>
            private static CustomJsonSerializerSettings javascript = new CustomJsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesAndNHibernateContractResolver()
            }.AddConverter(Converters.Date.JavaScript);

            /// <summary>
            /// Adds the shared IsoDateTimeConverter on top of IsoDateFormat for date output.
            /// </summary>
            private static CustomJsonSerializerSettings camelCase = new CustomJsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesAndNHibernateContractResolver(),
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            }.AddConverter(Converters.Date.Iso);

            /// <summary>
            /// 进行一些通用设置
            /// </summary>
            /// <returns></returns>
            public static CustomJsonSerializerSettings New()
            {
                // Each call returns a fresh settings object, so callers can change it without
                // touching Default, though the resolver inside is still the shared
                // HibernateContractResolver. @default is built here during static initialization,
                // after HibernateContractResolver has been set.
                return new CustomJsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    ContractResolver = HibernateContractResolver,
                    Formatting = Formatting.None,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat
                };
            }
        }

        /// <summary>
        /// 将当前对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJsonCamelCase(this object obj)
        {
            // Returns null rather than the JSON text "null" for a null object. The ToJson and
            // SerializeObject overloads below do the same.
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, Settings.CamelCase);
        }

        /// <summary>
        /// 将当前对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson<T>(this T obj)
        {
            if (obj == null)
            {
                return null;
            }

            // For a non-nullable value type T, obj == null is always false, so structs go straight
            // to serialization.
            return JsonConvert.SerializeObject(obj, Settings.Default);
        }

        /// <summary>
        /// 将当前对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson<T>(this T obj, JsonSerializerSettings settings)
        {
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// 将当前对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, Settings.Default);
        }

        /// <summary>
        /// 将当前对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(this object obj, JsonSerializerSettings settings)
        {
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// 将对象序列化成 Json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, Settings.Default);
        }

        /// <summary>
        /// 将 Json 字符串反序列化成对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string value)
        {
            if (value == null)
            {
                return default(T);
            }

            // No settings are passed, so this uses Json.NET's own defaults or
            // JsonConvert.DefaultSettings, not Settings.Default.
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// 将 Json 字符串反序列化成对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object DeserializeObject(string value)
        {
            if (value == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject(value);
        }

        /// <summary>
        /// 将 Json 字符串反序列化成对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object DeserializeObject(string value, JsonSerializerSettings settings)
        {
            // A null target type makes Json.NET return an untyped result, such as a JObject for an
            // object literal. value is passed on without the null guard used by the overloads
            // above.
            return JsonConvert.DeserializeObject(value, null, settings);
        }

        /// <summary>
        /// 将 Json 字符串反序列化成对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object DeserializeObject(string value, Type type)
        {
            // Deserializes to the runtime type given. value is passed on without a null guard here
            // as well.
            return JsonConvert.DeserializeObject(value, type);
        }
    }
}
