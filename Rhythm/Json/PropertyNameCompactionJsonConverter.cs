/*
 * Compacts the JSON for lists of plain class objects and shapes which members Json.NET serializes.
 * PropertyNameCompactionJsonConverter writes a List<T> as an array whose first element holds the
 * property names of the first item and whose remaining elements hold each item's values in that
 * order; reading pairs names and positions back into objects. AdvancedContractResolver removes
 * members from serialization through type predicates, member predicates and per-type name sets,
 * where inheritable sets also apply to derived and implementing types, and can substitute the type
 * that a contract is built for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rhythm.Json
{
    public class PropertyNameCompactionJsonConverter : JsonConverter
    {
        /// <summary>
        /// Accepts only List&lt;T&gt; where T is a class that is not itself enumerable, so
        /// List&lt;string&gt;, List&lt;int&gt; and List&lt;List&lt;X&gt;&gt; keep the default
        /// handling.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var genericType = objectType.GetGenericArguments().Single();
                if (genericType.IsClass && !typeof(IEnumerable).IsAssignableFrom(genericType))
                {
                    return true;
                }
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // An empty list is written as []; otherwise two items {A=1,B=2} and {A=3,B=4} are
            // written as [["A","B"],[1,2],[3,4]].
            var doc = new JArray();

            var list = (IList) value;
            if (list.Count > 0)
            {
                var headerArray = new JArray();

                // The header comes from the first item alone, so every item must serialize the
                // same properties in the same order for its positional values to line up with the
                // names.
                foreach (var property in JObject.FromObject(list[0], serializer).Properties())
                {
                    headerArray.Add(new JValue(property.Name));
                }

                doc.Add(headerArray);

                foreach (var item in list)
                {
                    // Each item goes through the given serializer, so that serializer's settings
                    // and converters shape the values.
                    var obj = JObject.FromObject(item, serializer);
                    var contentArray = new JArray();

                    foreach (var property in obj.Properties())
                    {
                        contentArray.Add(property.Value);
                    }

                    doc.Add(contentArray);
                }
            }

            doc.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // objectType needs a parameterless constructor, which List<T> has; an empty JSON array
            // yields an empty list.
            var list = (IList)Activator.CreateInstance(objectType);
            var array = JArray.Load(reader);
            if (array.Count > 0)
            {
                var syntheticType = objectType.GetGenericArguments().Single();
                var headerArray = (JArray) array[0];
                // Rows after the header are rebuilt by position: header ["A","B"] and row [3,4]
                // become {"A":3,"B":4} before conversion to T. Children<JArray> yields only the
                // elements that are arrays.
                foreach (var element in array.Children<JArray>().Skip(1))
                {
                    var syntheticObject = new JObject();

                    for (var i = 0; i < headerArray.Count; ++i)
                    {
                        syntheticObject.Add(new JProperty(headerArray[i].ToString(), element[i]));
                    }

                    list.Add(syntheticObject.ToObject(syntheticType, serializer));
                }
            }

            return list;
        }
    }

    /// <summary>
    /// Json.NET contract resolver whose public lists and dictionaries are filled by the caller; the
    /// base resolver caches contracts per type, so later changes may not reach types that were
    /// already resolved.
    /// </summary>
    public class AdvancedContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        public readonly List<Func<Type, Type>> TypeContracts = new List<Func<Type, Type>>(5);
        public readonly List<Func<Type, bool>> IgnoreTypes = new List<Func<Type, bool>>(5);
        public readonly List<Func<Type, System.Reflection.MemberInfo, bool>> IgnoreTypeMembers = new List<Func<Type, System.Reflection.MemberInfo, bool>>(5);
        public readonly Dictionary<Type, HashSet<string>> IgnoreTypeProperties = new Dictionary<Type, HashSet<string>>(5);
        public readonly Dictionary<Type, HashSet<string>> IgnoreTypeInheritProperties = new Dictionary<Type, HashSet<string>>(5);

        /// <summary>
        /// Adds names to the exact-type set, or with inherit to the set that also applies to
        /// derived types; the set is created on first use and repeated names collapse into one.
        /// </summary>
        public void IgnoreProperty(Type type, bool inherit, params string[] propertyNames)
        {
            Dictionary<Type, HashSet<string>> target;
            if (inherit)
            {
                target = IgnoreTypeInheritProperties;
            }
            else
            {
                target = IgnoreTypeProperties;
            }

            if (!target.TryGetValue(type, out var set))
            {
                set = new HashSet<string>();
                target[type] = set;
            }

            for (var i = 0; i < propertyNames.Length; i++)
            {
                set.Add(propertyNames[i]);
            }
        }

        /// <summary>
        /// Single-name form of the overload above, choosing the dictionary the same way.
        /// </summary>
        public void IgnoreProperty(Type type, bool inherit, string propertyName)
        {
            Dictionary<Type, HashSet<string>> target;
            if (inherit)
            {
                target = IgnoreTypeInheritProperties;
            }
            else
            {
                target = IgnoreTypeProperties;
            }

            if (!target.TryGetValue(type, out var set))
            {
                set = new HashSet<string>();
                target[type] = set;
            }

            set.Add(propertyName);
        }

        /// <summary>
        /// Checks the exact-type set first, then every inheritable entry whose key is the type
        /// itself or one of its base classes or interfaces.
        /// </summary>
        public bool IsIgnored(Type type, string propertyName)
        {
            if (IsIgnored(IgnoreTypeProperties, type, propertyName))
                return true;

            var inheritProperties = IgnoreTypeInheritProperties;
            if (inheritProperties != null && inheritProperties.Count > 0)
            {
                foreach (var typeProps in inheritProperties)
                {
                    if (typeProps.Value == null)
                        continue;

                    if (type == typeProps.Key || typeProps.Key.IsAssignableFrom(type))
                    {
                        if (typeProps.Value.Contains(propertyName))
                            return true;
                    }
                }
            }

            return false;
        }

        static bool IsIgnored(Dictionary<Type, HashSet<string>> dic, Type type, string propertyName)
        {
            if (dic.TryGetValue(type, out var props))
            {
                if (props != null && props.Count > 0)
                {
                    if (props.Contains(propertyName))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Filters run in order: type predicates, member predicates, exact-type names, then
        /// inheritable names, with names matched against the member name.
        /// </summary>
        protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = base.GetSerializableMembers(objectType);

            if (members == null)
                return null;

            if (members.Count > 0)
            {
                for (var i = 0; i < IgnoreTypes.Count; ++i)
                {
                    // The predicate sees only objectType, so a true result removes every member of
                    // that type.
                    members.RemoveAll(memberInfo => IgnoreTypes[i](objectType));
                }

                for (var i = 0; i < IgnoreTypeMembers.Count; ++i)
                {
                    // RemoveAll finishes before the loop moves on, so each lambda reads the
                    // current value of i.
                    members.RemoveAll(memberInfo => IgnoreTypeMembers[i](objectType, memberInfo));
                }

                if (IgnoreTypeProperties.TryGetValue(objectType, out var propNames))
                {
                    if (propNames != null)
                        members.RemoveAll(memberInfo => propNames.Contains(memberInfo.Name));
                }

                if (IgnoreTypeInheritProperties.Count > 0)
                {
                    foreach (var item in IgnoreTypeInheritProperties)
                    {
                        if (item.Value == null)
                            continue;

                        // IsAssignableFrom covers base classes and interfaces, so a name
                        // registered for an interface hides that member on every implementing
                        // type.
                        if (item.Key == objectType || item.Key.IsAssignableFrom(objectType))
                        {
                            members.RemoveAll(memberInfo => item.Value.Contains(memberInfo.Name));
                        }
                    }
                }
            }
            return members;
        }

        protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(Type objectType)
        {
            if (TypeContracts.Count > 0)
            {
                Type type = null;
                for (var i = 0; i < TypeContracts.Count; i++)
                {
                    type = TypeContracts[i](objectType);
                }

                return type == null ? null : base.CreateContract(type);
            }

            // With no type-contract functions registered, the contract is built for objectType
            // unchanged.
            return base.CreateContract(objectType);
        }
    }
}
