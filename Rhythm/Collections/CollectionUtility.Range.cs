/*
 * Helpers over groups of sequences: a view of the first items of a list, the total element count
 * of several sequences, and their concatenation into one new list.
 */
using Rhythm.Collections.Specialized;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm.Collections
{
    public static partial class CollectionUtility
    {
        public static IList<E> Range<E>(IList<E> source, int length)
        {
            // The view starts at index 0 of source and spans length items.
            return new RangeList<E>(source, 0, length);
        }

        public static int CountSum<T>(params IEnumerable<T>[] collections)
        {
            // A null or empty argument array counts as zero rather than throwing.
            if (collections == null || collections.Length == 0)
            {
                return 0;
            }
            int totalCount = 0;
            for (var i = 0; i < collections.Length; i++)
            {
                // A null entry counts as zero. For example, [1,2], null, [3] gives 3.
                totalCount += collections[i] == null ? 0 : collections[i].Count();
            }
            return totalCount;
        }

        public static List<T> Merge<T>(params IEnumerable<T>[] collections)
        {
            if (collections == null || collections.Length == 0)
            {
                // A null or empty argument array gives null, not an empty list. A null entry
                // inside the array reaches AddRange, which throws ArgumentNullException.
                return null;
            }

            var ret = new List<T>();
            for (var i = 0; i < collections.Length; i++)
            {
                ret.AddRange(collections[i]);
            }
            return ret;
        }
    }
}
