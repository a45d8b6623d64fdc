using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Rhythm.Reflection
{
    public static class ReflectionUtility
    {
        /// <summary>
        /// A key of the method's signature, return type included, that is the same for an
        /// interface method and the method implementing it.
        /// </summary>
        public static string GetKey(MethodInfo method)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            var sb = new StringBuilder();
            sb.Append(method.ReturnType.FullName ?? method.ReturnType.Name).Append(' ').Append(method.Name);
            if (method.IsGenericMethod)
            {
                sb.Append('`').Append(method.GetGenericArguments().Length);
            }
            sb.Append('(');
            var parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                var type = parameters[i].ParameterType;
                sb.Append(type.FullName ?? type.Name);
            }
            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// The base types of the type, nearest first, then the interfaces it implements.
        /// </summary>
        public static List<Type> GetAllInheritTypes(Type type)
        {
            var list = new List<Type>();
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                list.Add(t);
            }
            list.AddRange(type.GetInterfaces());
            return list;
        }

        /// <summary>
        /// Replaces the characters of a type name that an identifier or attribute cannot hold.
        /// </summary>
        public static string ReplaceTypeNameSpecialChar(string str)
        {
            if (str == null)
            {
                return null;
            }
            var chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                switch (chars[i])
                {
                    case '.':
                    case '`':
                    case '[':
                    case ']':
                    case ',':
                    case ' ':
                    case '+':
                    case '<':
                    case '>':
                    case '=':
                        chars[i] = '_';
                        break;
                }
            }
            return new string(chars);
        }
    }
}
