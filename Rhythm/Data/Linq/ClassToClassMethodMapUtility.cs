/*
 * Builds a lookup from one set of methods to another by structural signature: name, generic arity
 * and each parameter type. InitMap drives the search, IsSameSignature screens each candidate pair,
 * and IsSameType recurses through arrays and constructed generic types. Two methods' generic
 * parameters are distinct Type objects, so they are compared by position, not by identity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Pairs methods of one class with the methods of another that have the same signature.
    /// </summary>
    public static class ClassToClassMethodMapUtility
    {
        /// <summary>
        /// Maps every source method that has a target of the same name, generic arity and
        /// parameter types; generic parameters match by position, e.g. the TSource of
        /// Queryable.Where matches the first type parameter of the target's Where. Source methods
        /// without such a target are left out.
        /// </summary>
        public static Dictionary<MethodInfo, MethodInfo> InitMap(MethodInfo[] sourceMethods, MethodInfo[] targetMethods)
        {
            if (sourceMethods == null)
            {
                throw new ArgumentNullException(nameof(sourceMethods));
            }
            if (targetMethods == null)
            {
                throw new ArgumentNullException(nameof(targetMethods));
            }

            // The capacity is only a hint. A repeated source method overwrites its entry through
            // the indexer instead of throwing.
            var map = new Dictionary<MethodInfo, MethodInfo>(targetMethods.Length);
            for (var i = 0; i < sourceMethods.Length; i++)
            {
                var source = sourceMethods[i];
                for (var j = 0; j < targetMethods.Length; j++)
                {
                    if (IsSameSignature(source, targetMethods[j]))
                    {
                        map[source] = targetMethods[j];
                        // The first matching target in array order wins; later targets with the
                        // same signature are never checked.
                        break;
                    }
                }
            }
            return map;
        }

        private static bool IsSameSignature(MethodInfo source, MethodInfo target)
        {
            // Return types are never compared. Names compare case-sensitively, and a generic
            // method definition can never match a non-generic method.
            if (source.Name != target.Name
                || source.IsGenericMethodDefinition != target.IsGenericMethodDefinition
                || (source.IsGenericMethodDefinition && source.GetGenericArguments().Length != target.GetGenericArguments().Length))
            {
                return false;
            }

            var sourceParameters = source.GetParameters();
            var targetParameters = target.GetParameters();
            if (sourceParameters.Length != targetParameters.Length)
            {
                return false;
            }
            for (var i = 0; i < sourceParameters.Length; i++)
            {
                if (!IsSameType(sourceParameters[i].ParameterType, targetParameters[i].ParameterType))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsSameType(Type source, Type target)
        {
            // A generic method parameter equals only another generic method parameter at the same
            // position. TSource at position 0 matches the other method's first type parameter but
            // never a concrete type such as int.
            if (source.IsGenericMethodParameter || target.IsGenericMethodParameter)
            {
                return source.IsGenericMethodParameter && target.IsGenericMethodParameter
                    && source.GenericParameterPosition == target.GenericParameterPosition;
            }
            if (source.IsArray || target.IsArray)
            {
                return source.IsArray && target.IsArray && source.GetArrayRank() == target.GetArrayRank()
                    && IsSameType(source.GetElementType(), target.GetElementType());
            }
            // Both types must come from the same definition, such as Expression<> for
            // Expression<Func<TSource,bool>>. Their arguments then recurse: Func<TSource,bool>
            // checks TSource by position and bool by identity. Equal definitions mean equal
            // argument counts.
            if (source.IsGenericType && target.IsGenericType)
            {
                if (source.GetGenericTypeDefinition() != target.GetGenericTypeDefinition())
                {
                    return false;
                }
                var sourceArguments = source.GetGenericArguments();
                var targetArguments = target.GetGenericArguments();
                for (var i = 0; i < sourceArguments.Length; i++)
                {
                    if (!IsSameType(sourceArguments[i], targetArguments[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            // Everything else is compared by identity, including int, class-level type parameters
            // and a generic type against a non-generic one.
            return source == target;
        }
    }
}
