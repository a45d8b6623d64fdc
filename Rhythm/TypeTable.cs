/*
 * Computes reflection metadata once per closed TypeTable<T>: public properties and fields,
 * properties gathered up the base-type chain, TypeCode and the boxed default value, all packed
 * into a TypeEntry. Each TypeTable<T> static constructor also stores its entry in the shared
 * TypeStorge dictionary. That happens only once the non-generic TypeTable has created the
 * dictionary. TypeTable.Of(Type) reads the dictionary, and on a miss it reflects into
 * TypeTable<type>.Metadata, whose initialization registers the entry for later calls.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm {
    /// <summary>
    /// 类型对像信息
    /// </summary>
    public struct TypeEntry {
        /// <summary>
        /// 类型
        /// </summary>
        public readonly Type Type;
        /// <summary>
        /// 泛型参数列表
        /// </summary>
        public readonly Type[] GenericArguments;
        /// <summary>
        /// 当前类型及父类型的所有公开可访问属性
        /// </summary>
        public readonly PropertyInfo[] AllProperties;
        /// <summary>
        /// 当前类型的公开可访问属性列表
        /// </summary>
        public readonly PropertyInfo[] Properties;
        /// <summary>
        /// 当前类型的公开可访问字段列表
        /// </summary>
        public readonly FieldInfo[] Fields;
        /// <summary>
        /// 类型码
        /// </summary>
        public readonly TypeCode TypeCode;
        /// <summary>
        /// 默认值
        /// </summary>
        public readonly object DefaultValue;
        /// <summary>
        /// 初始化一个<see cref="TypeEntry"/>对象
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="genericArguments">泛型参数列表</param>
        /// <param name="properties">当前类型的公开可访问属性列表</param>
        /// <param name="allProperties">当前类型及父类型的所有公开可访问属性</param>
        /// <param name="fields">当前类型的公开可访问字段列表</param>
        /// <param name="typeCode">类型码</param>
        /// <param name="defaultValue">默认值</param>
        public TypeEntry(Type type, Type[] genericArguments, PropertyInfo[] properties, PropertyInfo[] allProperties, FieldInfo[] fields, TypeCode typeCode, object defaultValue) {
            this.Type = type;
            this.GenericArguments = genericArguments;
            // The arrays are stored by reference, so TypeTable<T> and every copy of this struct
            // share them; changing an element affects all holders.
            this.Properties = properties;
            this.AllProperties = allProperties;
            this.Fields = fields;
            this.TypeCode = typeCode;
            // DefaultValue is default(T) boxed: null for reference types and a zeroed instance for
            // value types.
            this.DefaultValue = defaultValue;
        }
        /// <summary>
        /// 创建类型实例
        /// </summary>
        /// <returns></returns>
        public object CreateInstance() {
            // Reference types need a public parameterless constructor or Activator throws, while
            // value types always yield a zeroed instance.
            return Activator.CreateInstance(Type);
        }
    }


    /// <summary>
    /// CLR类型信息表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TypeTable<T> {
        /// <summary>
        /// 类型的<see cref="Type"/>对像
        /// </summary>
        public static readonly Type Type;
        /// <summary>
        /// 泛型参数
        /// </summary>
        public static readonly Type[] GenericArguments;
        /// <summary>
        /// 当前类型及父类型的所有公开可访问属性
        /// </summary>
        public static readonly PropertyInfo[] AllProperties;
        /// <summary>
        /// 类型的公有属性，通过<see cref="Type.GetProperties()"/>获取
        /// </summary>
        public static readonly PropertyInfo[] Properties;
        /// <summary>
        /// 类型的公有字段，通过<see cref="Type.GetFields()"/>获取
        /// </summary>
        public static readonly FieldInfo[] Fields;
        /// <summary>
        /// 类型码
        /// </summary>
        public static readonly TypeCode TypeCode;
        /// <summary>
        /// 类型信息对象
        /// </summary>
        public static readonly TypeEntry Metadata;

        /// <summary>
        /// Runs once per closed T, on first access to any TypeTable&lt;T&gt; member. The runtime
        /// makes other threads wait until it finishes, so readers see every field set.
        /// </summary>
        static TypeTable() {
            TypeTable<T>.Type = typeof(T);
            TypeTable<T>.GenericArguments = TypeTable<T>.Type.GetGenericArguments();
            // GetProperties() and GetFields() return public instance and static members. The ??
            // fallback keeps the arrays non-null for later code.
            TypeTable<T>.Properties = TypeTable<T>.Type.GetProperties() ?? new PropertyInfo[0];
            TypeTable<T>.Fields = TypeTable<T>.Type.GetFields() ?? new FieldInfo[0];
            TypeTable<T>.TypeCode = Type.GetTypeCode(TypeTable<T>.Type);

            //包括当前类的PropertyInfo 及父类的PropertyInfo
            var currProperties = new List<PropertyInfo>(Properties);
            // Walks every ancestor up to object. For an interface BaseType is null, so only its
            // own properties are kept.
            Type parentType = TypeTable<T>.Type.BaseType;
            while (parentType != null) {
                var bProperties = parentType.GetProperties();
                if (bProperties != null && bProperties.Length > 0) {
                    foreach (var bProperty in bProperties) {
                        // Properties are matched by metadata token plus module, so the same
                        // declared property reached through a derived type and a base type is
                        // added once, even as separate PropertyInfo objects.
                        if (!currProperties.Exists(p => p.MetadataToken == bProperty.MetadataToken && p.Module == bProperty.Module)) {
                            currProperties.Add(bProperty);
                        }
                    }
                }
                parentType = parentType.BaseType;
            }
            TypeTable<T>.AllProperties = currProperties.ToArray();

            TypeTable<T>.Metadata = new TypeEntry(TypeTable<T>.Type, TypeTable<T>.GenericArguments, TypeTable<T>.Properties, TypeTable<T>.AllProperties, TypeTable<T>.Fields, TypeTable<T>.TypeCode, default(T));
            // If this runs before the non-generic TypeTable constructor has created entries,
            // nothing is stored, and Of(Type) then uses its reflection path.
            if (TypeStorge.entries != null) {
                TypeStorge.entries[TypeTable<T>.Type] = TypeTable<T>.Metadata;
            }
        }
    }

    class TypeStorge {
        internal static IDictionary<Type, TypeEntry> entries;
    }
    /// <summary>
    /// CLR类型表
    /// </summary>
    public class TypeTable {

        /// <summary>
        /// These initializers run before the static constructor body. Any TypeTable&lt;T&gt; first
        /// initialized here, such as short or object, therefore finds entries still null.
        /// </summary>
        public static readonly Type Int16Type = TypeTable<Int16>.Type;

        public static readonly Type Int32Type = TypeTable<Int32>.Type;

        public static readonly Type Int64Type = TypeTable<Int64>.Type;

        public static readonly Type StringType = TypeTable<string>.Type;

        public static readonly Type BooleanType = TypeTable<Boolean>.Type;

        public static readonly Type ObjectType = TypeTable<object>.Type;

        static TypeTable() {
            // Seeds five common types, which touches each TypeTable<T> so its metadata exists. The
            // ConcurrentDictionary lets later TypeTable<T> constructors on any thread add entries
            // while Of reads.
            TypeStorge.entries = new ConcurrentDictionary<Type, TypeEntry>(
                new Dictionary<Type, TypeEntry> {
                    [TypeTable<int>.Type] = TypeTable<int>.Metadata,
                    [TypeTable<long>.Type] = TypeTable<long>.Metadata,
                    [TypeTable<string>.Type] = TypeTable<string>.Metadata,
                    [TypeTable<bool>.Type] = TypeTable<bool>.Metadata,
                    [TypeTable<DateTime>.Type] = TypeTable<DateTime>.Metadata
                }
            );
        }

        /// <summary>
        /// 获取<see cref="T"/>对应的<see cref="TypeEntry"/>类型对像
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static TypeEntry Of<T>() {
            // Reads the static field directly, with no dictionary lookup or reflection.
            return TypeTable<T>.Metadata;
        }

        /// <summary>
        /// 获取<see cref="type"/>对应的<see cref="TypeEntry"/>类型对像
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static TypeEntry Of(Type type) {
            if (type == null) {
                throw new ArgumentNullException(nameof(type));
            }
            // Suppose the first Of(typeof(Guid)) misses: it closes TypeTable<Guid> and reads
            // Metadata by reflection, which runs that static constructor and adds Guid to entries.
            // The next call is then a dictionary hit, unless TypeTable<Guid> was initialized
            // before entries existed.
            if (!TypeStorge.entries.TryGetValue(type, out var metadata)) {
                metadata = (TypeEntry)typeof(TypeTable<>).MakeGenericType(type).GetField("Metadata", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            }
            return metadata;
        }

    }

}
