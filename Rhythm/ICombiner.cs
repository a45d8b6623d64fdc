/*
 * Untyped contract for merging two objects, or a sequence, into one.
 */
namespace Rhythm{
    using System.Collections;

    public interface ICombiner
    {
        object Combine(object obj1, object obj2);
        object Combine(IEnumerable collection);
    }
}
