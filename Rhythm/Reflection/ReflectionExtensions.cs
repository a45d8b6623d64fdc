using System;
using System.Linq;
using System.Reflection;

namespace Rhythm.Reflection
{
    public static class ReflectionExtensions
    {
        public static T GetAttribute<T>(this MemberInfo member, bool inherit) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(member, typeof(T), inherit);
        }

        public static T[] GetAttributes<T>(this Type type, bool inherit) where T : Attribute
        {
            return (T[])Attribute.GetCustomAttributes(type, typeof(T), inherit);
        }

        /// <summary>
        /// "Namespace.Type, Assembly": the full name with the simple assembly name.
        /// </summary>
        public static string ShortAssemblyQualifiedName(this Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// A name that Type.GetType reads back; generic arguments carry their own assemblies.
        /// </summary>
        public static string TypeNameAndAssemblyName(this Type type)
        {
            if (!type.IsGenericType || type.IsGenericTypeDefinition)
            {
                return type.ShortAssemblyQualifiedName();
            }
            var definition = type.GetGenericTypeDefinition();
            var args = type.GetGenericArguments().Select(x => "[" + x.TypeNameAndAssemblyName() + "]");
            return definition.FullName + "[" + string.Join(",", args) + "], " + definition.Assembly.GetName().Name;
        }

        /// <summary>
        /// The proxied class of a Castle proxy type, else the type itself.
        /// </summary>
        public static Type GetNonProxyType(this Type type)
        {
            while (type != null && typeof(Castle.DynamicProxy.IProxyTargetAccessor).IsAssignableFrom(type) && type.BaseType != null && type.BaseType != typeof(object))
            {
                type = type.BaseType;
            }
            return type;
        }

        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A shallow copy of the object.
        /// </summary>
        public static object Clone(object source)
        {
            return source == null ? null : memberwiseClone.Invoke(source, null);
        }

        public static object CloneTo(object source, object target)
        {
            Copy(source, target, false);
            return target;
        }

        public static T CloneTo<T>(this T source, T target)
        {
            Copy(source, target, false);
            return target;
        }

        public static TTarget CloneTo<TSource, TTarget>(TSource source, TTarget target)
        {
            Copy(source, target, false);
            return target;
        }

        /// <summary>
        /// Copies only into the target's properties that are null.
        /// </summary>
        public static TTarget CloneToIfPropertyNull<TSource, TTarget>(TSource source, TTarget target)
        {
            Copy(source, target, true);
            return target;
        }

        /// <summary>
        /// Copies the public readable properties of the source into the writable target
        /// properties of the same name and a compatible type.
        /// </summary>
        private static void Copy(object source, object target, bool onlyNull)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            var targetType = target.GetType();
            foreach (var sp in source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var tp = targetType.GetProperty(sp.Name, BindingFlags.Instance | BindingFlags.Public);
                if (tp == null || !tp.CanWrite || tp.GetIndexParameters().Length > 0 || !tp.PropertyType.IsAssignableFrom(sp.PropertyType))
                {
                    continue;
                }
                if (onlyNull && (!tp.CanRead || tp.GetValue(target) != null))
                {
                    continue;
                }
                tp.SetValue(target, sp.GetValue(source));
            }
        }
    }
}
