/*
 * Unions several sequences into one HashSet and skips null sequences. Items that are equal by the
 * set's comparer collapse to one entry. The two Merge overloads take the same steps: one uses a
 * supplied comparer and the other uses the default.
 */
using System.Collections.Generic;

namespace Rhythm.Collections
{
    public class HashSetUtility
    {
        /// <summary>
        /// Returns null for a null or empty array. For example, {1,2}, null, {2,3} gives {1,2,3}.
        /// </summary>
        public static HashSet<T> Merge<T>(IEnumerable<T>[] collections, IEqualityComparer<T> comparer)
        {
            if (collections == null || collections.Length == 0)
            {
                return null;
            }

            var firstArray = collections[0];
            // A single non-null sequence is copied straight into a new set, skipping the merge
            // loop.
            if (collections.Length == 1 && firstArray != null)
            {
                return new HashSet<T>(firstArray, comparer);
            }

            // A null first sequence starts an empty set, so the later sequences are still merged.
            var result = firstArray == null ? new HashSet<T>(comparer) : new HashSet<T>(firstArray, comparer);
            // The loop starts at 1 because collections[0] is already in result.
            for (var i = 1; i < collections.Length; i++)
            {
                var allocs = collections[i];
                if (allocs != null)
                {
                    foreach (var item in allocs)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same steps as the overload above with the default comparer; params allows calls such as
        /// Merge(a, b).
        /// </summary>
        public static HashSet<T> Merge<T>(params IEnumerable<T>[] collections)
        {
            if (collections == null || collections.Length == 0)
            {
                return null;
            }

            var firstArray = collections[0];
            if (collections.Length == 1 && firstArray != null)
            {
                return new HashSet<T>(firstArray);
            }

            var result = firstArray == null ? new HashSet<T>() : new HashSet<T>(firstArray);
            for (var i = 1; i < collections.Length; i++)
            {
                var allocs = collections[i];
                if (allocs != null)
                {
                    foreach (var item in allocs)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }
    }
}
