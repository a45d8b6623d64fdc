/*
 * Reads DisplayAttribute and TypeDisplayAttribute metadata from reflection members, struct and
 * enum values, and types, returning either the attribute or its Name. Member overloads reject null
 * and query the Rhythm.Reflection GetAttribute extension with true. The FieldInfo overloads
 * forward to the MemberInfo ones through a cast. Struct and enum values go through a nested
 * per-type cache that is filled once from that type's public fields and matched against the
 * value's ToString text. Type names use TypeDisplayAttribute formatting and fall back to the plain
 * type name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Rhythm.Reflection;

namespace Rhythm {
    /// <summary>
    /// 获取设置了<see cref="DisplayAttribute"/>的元素标记的文本
    /// </summary>
    public static class DisplayNameExtensions {

        /// <summary>
        /// 获取<see cref="memberInfo"/>上标记的<see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public static DisplayAttribute GetDisplayAttribute(this MemberInfo memberInfo) {
            if (memberInfo == null) {
                throw new ArgumentNullException(nameof(memberInfo));
            }
            return memberInfo.GetAttribute<DisplayAttribute>(true);
        }

        /// <summary>
        /// 获取<see cref="fieldInfo"/>上标记的<see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <returns></returns>
        public static DisplayAttribute GetDisplayAttribute(this FieldInfo fieldInfo) {
            if (fieldInfo == null) {
                throw new ArgumentNullException(nameof(fieldInfo));
            }
            // The cast selects the MemberInfo overload; without it the call would bind back to
            // this method and recurse forever.
            return GetDisplayAttribute((MemberInfo)fieldInfo);
        }

        /// <summary>
        /// 获取<see cref="methodInfo"/>上标记的<see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="methodInfo"></param>
        /// <returns></returns>
        public static DisplayAttribute GetDisplayAttribute(this MethodInfo methodInfo) {
            if (methodInfo == null) {
                throw new ArgumentNullException(nameof(methodInfo));
            }
            return methodInfo.GetAttribute<DisplayAttribute>(true);
        }

        /// <summary>
        /// 获取<see cref="propertyInfo"/>上标记的<see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public static DisplayAttribute GetDisplayAttribute(this PropertyInfo propertyInfo) {
            if (propertyInfo == null) {
                throw new ArgumentNullException(nameof(propertyInfo));
            }
            return propertyInfo.GetAttribute<DisplayAttribute>(true);
        }

        /// <summary>
        /// 获取<see cref="value"/>上标记的<see cref="DisplayAttribute"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DisplayAttribute GetDisplayAttribute<T>(this T value) where T : struct {
            // No reflection runs per call here: the lookup is a dictionary hit in the
            // DisplayAttributeCache built once for this T.
            return DisplayAttributeCache<T>.GetDisplayAttribute(value);
        }

        /// <summary>
        /// 获取<see cref="memberInfo"/>上标记的<see cref="DisplayAttribute.Name"/>
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public static string GetDisplayName(this MemberInfo memberInfo) {
            if (memberInfo == null) {
                throw new ArgumentNullException(nameof(memberInfo));
            }
            var displayAttr = memberInfo.GetAttribute<DisplayAttribute>(true);
            // A member without DisplayAttribute yields null, not string.Empty, unlike the misses
            // of the Enum overload below.
            if (displayAttr != null) {
                return displayAttr.Name;
            }
            return null;
        }

        /// <summary>
        /// 获取<see cref="fieldInfo"/>上标记的<see cref="DisplayAttribute.Name"/>
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <returns></returns>
        public static string GetDisplayName(this FieldInfo fieldInfo) {
            // The cast avoids self-recursion, and the MemberInfo overload performs the null check
            // and throws ArgumentNullException.
            return GetDisplayName((MemberInfo)fieldInfo);
        }

        /// <summary>
        /// On a variable of a concrete enum type this overload is chosen over the Enum one, because
        /// its parameter needs no boxing conversion. It returns null when the value's text is not
        /// the name of a field carrying DisplayAttribute.
        /// </summary>
        public static string GetDisplayName<T>(this T value) where T : struct {
            return DisplayAttributeCache<T>.GetDisplayName(value);
        }

        /// <summary>
        /// Reached with values typed as Enum. Misses here give string.Empty, while a field that
        /// exists without DisplayAttribute gives null from the FieldInfo overload.
        /// </summary>
        public static string GetDisplayName(this Enum value) {
            if (value == null) {
                return string.Empty;
            }
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            // ToString of an undefined value gives its number, such as "7", and a combined flags
            // value gives text such as "Red, Blue". Neither names a field, so GetField returns
            // null.
            if (field == null) {
                return string.Empty;
            }
            return GetDisplayName(field);
        }

        /// <summary>
        /// Prefers the formatted name of a TypeDisplayAttribute, which is null if that attribute
        /// has no Name. Without the attribute it returns Type.Name, for example "List`1" for
        /// List&lt;int&gt;.
        /// </summary>
        public static string GetDisplayName(this Type type) {
            if (type == null) {
                throw new ArgumentNullException(nameof(type));
            }
            var displayAttr = type.GetAttribute<TypeDisplayAttribute>(true);
            if (displayAttr != null) {
                return displayAttr.GetFormatedName(type);
            }
            return type.Name;
        }

        /// <summary>
        /// Per-T lookup tables keyed by field name. The runtime runs the static constructor once
        /// per closed type before first use, and after that the tables are only read.
        /// </summary>
        class DisplayAttributeCache<T> {
            static readonly Dictionary<string, DisplayAttribute> fieldDisplayAttributes;
            static readonly Dictionary<string, string> fieldDisplayNames;
            static DisplayAttributeCache() {
                // TypeTable<T> supplies the public fields; for an enum these include its named
                // constants, so the keys are the constant names.
                var fields = TypeTable<T>.Metadata.Fields;
                if (fields != null) {
                    fieldDisplayAttributes = new Dictionary<string, DisplayAttribute>(fields.Length);
                    fieldDisplayNames = new Dictionary<string, string>(fields.Length);
                    for (int i = 0; i < fields.Length; ++i) {
                        var field = fields[i];
                        // This resolves to the FieldInfo overload above. Fields without
                        // DisplayAttribute are left out, so lookups for them miss.
                        var attr = field.GetDisplayAttribute();
                        if (attr != null) {
                            fieldDisplayAttributes.Add(field.Name, attr);
                            fieldDisplayNames.Add(field.Name, attr.Name);
                        }
                    }
                } else {
                    fieldDisplayNames = new Dictionary<string, string>();
                    fieldDisplayAttributes = new Dictionary<string, DisplayAttribute>();
                }
            }

            public static string GetDisplayName(T value) {
                // Matching is by the value's text. For enum Color with Red marked [Display(Name =
                // "Crimson")], Color.Red gives "Red" and returns "Crimson", while (Color)7 gives
                // "7" and returns null.
                var name = value.ToString();
                if (!fieldDisplayNames.TryGetValue(name, out var dispayName)) {
                    return null;
                }
                return dispayName;
            }

            public static DisplayAttribute GetDisplayAttribute(T value) {
                var name = value.ToString();
                if (!fieldDisplayAttributes.TryGetValue(name, out var displayAttr)) {
                    return null;
                }
                return displayAttr;
            }
        }
    }
}
