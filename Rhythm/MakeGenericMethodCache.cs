/*
 * Caches the closed MethodInfo made from one generic method definition for each type argument, so
 * MakeGenericMethod reflection runs once per type. Results go into a ConcurrentDictionary. Two
 * threads that miss at once may each build the method, and the later write replaces an equivalent
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Rhythm {

    class MakeGenericMethodCache {

        readonly ConcurrentDictionary<Type, MethodInfo> typedMethods = new ConcurrentDictionary<Type, MethodInfo>();

        MethodInfo genericMethod;

        public MakeGenericMethodCache(MethodInfo genericMethod) {
            if (genericMethod == null) {
                throw new ArgumentNullException(nameof(genericMethod));
            }
            this.genericMethod = genericMethod;
        }

        public MethodInfo MakeGenericMethod(Type genericType) {
            MethodInfo finalMethod;
            if (typedMethods.Count == 0 || !typedMethods.TryGetValue(genericType, out finalMethod)) {
                try {
                    finalMethod = genericMethod.MakeGenericMethod(genericType);
                } catch (Exception ex) {
                    // Failures are rethrown with the method and type names in the message.
                    // Examples are a method whose type-parameter count is not one, or a type that
                    // breaks its constraints.
                    throw new InvalidOperationException("Error MakeGenericMethod  method " + genericMethod?.DeclaringType?.FullName + "." + genericMethod?.Name + "<" + genericType.FullName + "> ," + ex.Message, ex);
                }
                typedMethods[genericType] = finalMethod;
            }
            return finalMethod;
        }
    }
}
