/*
 * Builds a Dictionary from a sequence, and a repeated key overwrites the earlier entry instead of
 * throwing, so the last item with that key wins. The three overloads follow the same loop. They
 * differ only in whether the stored value comes from an element selector or is the item itself,
 * and whether a key comparer is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm.Collections
{
    public static partial class CollectionUtility
    {
        public static Dictionary<TKey, TElement> ToDictionaryIgnoreDuplicate<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector,
            IEqualityComparer<TKey> comparer)
        {
            // source.Count() only presizes the dictionary. It enumerates the source once before
            // the loop enumerates it again.
            var ret = new Dictionary<TKey, TElement>(source.Count(), comparer);
            foreach (var item in source)
            {
                // The indexer assignment replaces the value on a duplicate key. For example, items
                // (a,1), (b,2), (a,3) give {a:3, b:2}.
                ret[keySelector(item)] = elementSelector(item);
            }

            return ret;
        }

        public static Dictionary<TKey, TSource> ToDictionaryIgnoreDuplicate<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector,
            IEqualityComparer<TKey> comparer)
        {
            var ret = new Dictionary<TKey, TSource>(source.Count(), comparer);
            foreach (var item in source)
            {
                ret[keySelector(item)] = item;
            }

            return ret;
        }

        public static Dictionary<TKey, TSource> ToDictionaryIgnoreDuplicate<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var ret = new Dictionary<TKey, TSource>(source.Count());
            foreach (var item in source)
            {
                ret[keySelector(item)] = item;
            }

            return ret;
        }
    }
}
