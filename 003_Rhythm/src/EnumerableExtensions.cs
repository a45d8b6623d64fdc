using System.Collections;

namespace Rhythm
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The number of items of a non-generic sequence.
        /// </summary>
        public static int Count(this IEnumerable source)
        {
            if (source is ICollection collection)
            {
                return collection.Count;
            }
            int count = 0;
            var enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }
            return count;
        }
    }
}
