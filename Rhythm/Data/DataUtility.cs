/*
 * Static helpers for copying objects. DeepClone round-trips a value through JSON serialization to
 * get an independent copy. Clone and the CloneTo variants forward to ReflectionExtensions to copy
 * values between objects.
 */
using Rhythm.Reflection;

namespace Rhythm.Data {
    public static class DataUtility {

        /// <summary>
        /// A null source gives default(T). Otherwise the copy holds only what the JSON serializer
        /// writes and reads back, rebuilt as the declared type T.
        /// </summary>
        public static T DeepClone<T>(T source) {
            if (source == null) {
                return default(T);
            }
            
            return JsonUtility.DeserializeObject<T>(JsonUtility.SerializeObject(source));
        }

        public static object DeepClone(object source) {
            if (source == null) {
                return null;
            }
            // Deserializes to the runtime type rather than to object, so the copy has the same
            // class as source even when the caller only holds an object reference.
            var type = source.GetType();
            return JsonUtility.DeserializeObject(JsonUtility.SerializeObject(source), type);
        }

        public static object Clone(object source) {
            return ReflectionExtensions.Clone(source);
        }

        public static object Clone(object source, object target) {
            return ReflectionExtensions.CloneTo(source, target);
        }

        public static TTarget CloneTo<TSource, TTarget>(this TSource source, TTarget target) {
            return ReflectionExtensions.CloneTo<TSource, TTarget>(source, target);
        }

        public static T CloneTo<T>(this T source, T target) {
            return ReflectionExtensions.CloneTo<T>(source, target);
        }

        public static TTarget CloneToIfPropertyNull<TSource, TTarget>(this TSource source, TTarget target) {
            return ReflectionExtensions.CloneToIfPropertyNull<TSource, TTarget>(source, target);
        }
    }
}
