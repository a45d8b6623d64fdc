/*
 * Exposes a window of an existing list, the bucket, as an IList<T>. Adds and inserts are written
 * straight into the bucket, so this type allocates no storage of its own. _size is the absolute
 * bucket index of the next free slot and starts at startIndex. Add, Insert and InsertRange move it
 * forward. In List mode Count is derived from _size; in any other mode it is the fixed takeCount.
 * The CopyToInternal helpers move data in bulk: TryGetInnerArray unwraps nested views down to an
 * underlying array so Array.Copy can be used. Searching by index and removal throw
 * NotSupportedException.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rhythm.Collections.Specialized
{
    /// <summary>
    /// The bucket window in List mode, where Count grows with each item added after startIndex.
    /// </summary>
    public class PreAllocatedList<T> : PreAllocatedListBase<T>
    {
        public PreAllocatedList(IList<T> bucket, int startIndex, int takeCount) : base(bucket, startIndex, takeCount, SpecializedListType.List)
        {
        }
    }

    public class PreAllocatedListBase<T> : IList<T>, IList
    {
        /// <summary>
        /// Chosen at construction. List mode measures the window by _size; any other mode uses
        /// takeCount.
        /// </summary>
        internal SpecializedListType SpecializedListType;

        /// <summary>
        /// An absolute position in _bucket, not a count: the next Add writes here. It starts equal
        /// to startIndex.
        /// </summary>
        protected int _size;

        protected int count;

        protected int startIndex;

        protected int takeCount;

        /// <summary>
        /// The caller's list itself, so every write through this view changes that list.
        /// </summary>
        protected IList<T> _bucket;

        [JsonIgnore]
        public IList<T> SourceList => _bucket;

        /// <summary>
        /// Requires startIndex to lie inside the bucket and startIndex plus takeCount to fit in it.
        /// For example, with a bucket of 10 and startIndex 8, takeCount may be at most 2; a
        /// takeCount of 3 throws.
        /// </summary>
        public PreAllocatedListBase(IList<T> bucket, int startIndex, int takeCount, SpecializedListType specializedListType)
        {
            if (bucket == null)
            {
                throw new ArgumentNullException(nameof(bucket));
            }

            this.SpecializedListType = specializedListType;

            _size = startIndex;

            this.startIndex = startIndex;
            this.takeCount = takeCount;

            var length = bucket.Count;
            _bucket = bucket;
            // The bucket length is captured once here. The insert bounds checks compare against
            // this value, not the bucket's current Count.
            bucketLength = length;

            if (startIndex >= length)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            if (takeCount > (length - startIndex))
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            if (specializedListType == SpecializedListType.List)
            {
                this.count = takeCount;
            }
            else
            {
                this.count = startIndex;
            }
        }

        /// <summary>
        /// i is relative to startIndex: with startIndex 3, this[0] reads bucket[3]. Only the
        /// bucket's own bounds check applies.
        /// </summary>
        public T this[int i]
        {
            get { return _bucket[startIndex + i]; }
            set { _bucket[startIndex + i] = value; }
        }

        object IList.this[int index]
        {
            get { return _bucket[index]; }
            set { _bucket[index] = (T)value; }
        }

        public bool IsFixedSize => true;

        public bool IsReadOnly => false;

        /// <summary>
        /// In List mode this is _size minus startIndex: startIndex 3 after two Adds gives 5 − 3 =
        /// 2. In other modes it is takeCount.
        /// </summary>
        public int Count => SpecializedListType == SpecializedListType.List ? GetCount() - startIndex : GetCount();

        public bool IsSynchronized => true;

        public object SyncRoot => this;

        /// <summary>
        /// Returns the absolute bucket index that was written, not a position relative to
        /// startIndex.
        /// </summary>
        public int Add(object value)
        {
            _bucket[_size] = (T)value;
            return _size++;
        }

        /// <summary>
        /// There is no bounds check here. A write past the bucket's end fails in the bucket's own
        /// indexer.
        /// </summary>
        public void Add(T item)
        {
            _bucket[_size] = item;
            _size++;
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // Appends at the current end, _size, so it follows the same bounds rules as Insert.
            InsertRange(_size, collection);
        }

        /// <summary>
        /// Resets the window's slots to default but leaves _size as it is, so Count does not drop.
        /// In List mode with startIndex 3 and _size 5, slots 3 and 4 are cleared.
        /// </summary>
        public void Clear()
        {
            var c = SpecializedListType == SpecializedListType.List ? GetCount() : this.startIndex + GetCount();
            for (var i = this.startIndex; i < c; i++)
            {
                _bucket[i] = default(T);
            }
        }

        public bool Contains(object value)
        {
            // Searches the whole bucket, including slots outside this window.
            return _bucket.Contains((T)value);
        }

        public bool Contains(T item)
        {
            return _bucket.Contains(item);
        }

        public void CopyTo(Array array, int index)
        {
            CopyToInternal(array, index);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            CopyToInternal(array, arrayIndex);
        }

        public int IndexOf(object value)
        {
            throw new NotSupportedException();
        }

        public int IndexOf(T item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        /// <summary>
        /// index is an absolute bucket position no greater than _size. Slots from index up to _size
        /// first shift one place right. For example, with _size 3, Insert(1, x) moves slots 1..2 to
        /// 2..3, writes x at 1, and sets _size to 4.
        /// </summary>
        public void Insert(int index, T item)
        {
            if (index > _size)
                throw new ArgumentOutOfRangeException(
                    string.Format("index {0} {1}", index, "ArgumentOutOfRange_ListInsert"));

            // The target slot must also lie inside the bucket length captured at construction.
            if (index >= bucketLength)
                throw new ArgumentOutOfRangeException(
                    string.Format("bucket is fixed length, but index {0} Large than bucket length {1}", index, bucketLength));

            if (index < _size)
            {
                CopyToInternal(_bucket, index, _bucket, index + 1, _size - index);
            }
            _bucket[index] = item;
            _size++;
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Both bounds handed to the enumerator are absolute bucket positions: _size in List mode,
        /// startIndex plus takeCount otherwise.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new RangeEnumerator<T>(_bucket, startIndex,
                SpecializedListType == SpecializedListType.List ? GetCount() : startIndex + GetCount());
        }

        /// <summary>
        /// Uses the same index rules as Insert. A list argument shifts the tail once by its whole
        /// count and block-copies the new items. Any other sequence goes item by item through
        /// Insert, shifting the tail each time. For example, with _size 5, index 2 and a three-item
        /// list, slots 2..4 move to 5..7, the new items fill 2..4, and _size becomes 8.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            if (index > _size)
                throw new ArgumentOutOfRangeException(
                    string.Format("index {0} {1}", index, "ArgumentOutOfRange_ListInsert"));

            if (index >= bucketLength)
                throw new ArgumentOutOfRangeException(
                    string.Format("bucket is fixed length, but index {0} Large than bucket length {1}", index, bucketLength));

            IList<T> c = collection as IList<T>;
            if (c != null)
            {
                // if it's a list, use a fast path
                if (index < _size)
                {
                    CopyToInternal(_bucket, index, _bucket, index + c.Count, _size - index);
                }
                CopyToInternal(c, 0, _bucket, index, c.Count);
                _size += c.Count;
            }
            else
            {
                using (var en = collection.GetEnumerator())
                {
                    while (en.MoveNext())
                    {
                        // Incrementing index after each insert keeps the items in their original
                        // order.
                        Insert(index++, en.Current);
                    }
                }
            }
        }

        /// <summary>
        /// Copies at most the room left in destination after destinationIndex, starting at startIndex.
        /// </summary>
        internal protected void CopyToInternal(Array destination, int destinationIndex)
        {
            // For example, with a destination of length 10, destinationIndex 7 and five items in
            // List mode, min(3, 5) = 3 items are copied.
            var min = Math.Min(destination.Length - destinationIndex,
                SpecializedListType == SpecializedListType.List ? GetCount() - startIndex : GetCount());
            CopyToInternal(_bucket, startIndex, destination, destinationIndex, min);
        }

        /// <summary>
        /// The overload for non-generic destinations. Once an inner array is found, it uses
        /// Array.Copy if the source is also an array, a single CopyTo if the whole source is
        /// wanted, and otherwise SetValue for each item.
        /// </summary>
        internal protected static void CopyToInternal(IList<T> source, int sourceIndex, IList destination,
            int destinationIndex, int length)
        {
            var sourceLength = source.Count;
            var array = TryGetInnerArray(destination);
            if (array != null)
            {
                var sourceArray = source as Array;
                if (sourceArray != null)
                {
                    Array.Copy(sourceArray, sourceIndex, array, destinationIndex, length);
                    return;
                }
                else if (length == sourceLength)
                {
                    var destinationAsTArray = array as T[];
                    if (destinationAsTArray != null)
                    {
                        source.CopyTo(destinationAsTArray, destinationIndex);
                        return;
                    }
                    else
                    {
                        var sourceAsList = source as IList;
                        if (sourceAsList != null)
                        {
                            sourceAsList.CopyTo((Array)array, destinationIndex);
                            return;
                        }
                    }
                }
                else
                {
                    // Copies a partial range item by item. Array.SetValue boxes each value and
                    // checks its type.
                    for (var sourceArrayIndex = sourceIndex; sourceArrayIndex < sourceIndex + length; sourceArrayIndex++)
                    {
                        array.SetValue(source[sourceArrayIndex], destinationIndex++);
                    }
                    return;
                }
            }
            else
            {
                for (int i = sourceIndex, j = 0; i < length && j < length; i++, j++)
                {
                    destination[destinationIndex + j] = source[i];
                }
            }
        }

        /// <summary>
        /// Returns the collection itself if it is an array. For a view, it follows _bucket through
        /// any nested views down to the innermost list. It returns null when that innermost list is
        /// not an array, or for any other collection.
        /// </summary>
        internal static Array TryGetInnerArray(ICollection collection)
        {
            var array = collection as Array;
            if (array != null)
            {
                return array;
            }

            var pa = collection as PreAllocatedListBase<T>;
            if (pa != null)
            {
                // Each pass goes one bucket deeper, so the loop ends at the first list that is not
                // a view.
                IList<T> col = pa;
                while (true)
                {
                    var currentpa = col as PreAllocatedListBase<T>;
                    if (currentpa != null)
                    {
                        col = currentpa._bucket;
                        continue;
                    }

                    var currentArray = col as Array;
                    if (currentArray != null)
                    {
                        return currentArray;
                    }

                    break;
                }
                return null;
            }

            return null;
        }

        /// <summary>
        /// The generic overload. Insert and InsertRange use it to shift items within the bucket,
        /// where source and destination can be the same list.
        /// </summary>
        protected internal static void CopyToInternal(IList<T> source, int sourceIndex, IList<T> destination,
            int destinationIndex, int length)
        {
            var sourceLength = source.Count;
            var array = TryGetInnerArray(destination);
            if (array != null)
            {
                var sourceArray = source as Array;
                if (sourceArray != null)
                {
                    // Array.Copy handles overlapping ranges in the same array correctly, so
                    // shifting a tail right within one array keeps every value.
                    Array.Copy(sourceArray, sourceIndex, array, destinationIndex, length);
                    return;
                }
                else if (length == sourceLength)
                {
                    var destinationAsTArray = array as T[];
                    if (destinationAsTArray != null)
                    {
                        source.CopyTo(destinationAsTArray, destinationIndex);
                        return;
                    }
                    else
                    {
                        var sourceAsList = source as IList;
                        if (sourceAsList != null)
                        {
                            sourceAsList.CopyTo((Array)array, destinationIndex);
                            return;
                        }
                    }
                }
                else
                {
                    for (var sourceArrayIndex = sourceIndex; sourceArrayIndex < sourceIndex + length; sourceArrayIndex++)
                    {
                        array.SetValue(source[sourceArrayIndex], destinationIndex++);
                    }
                    return;
                }
            }
            else
            {
                // Without an array, an overlapping shift to the right copies from the end
                // backward, so each source slot is read before it is overwritten. For example,
                // with the same list, sourceIndex 2, destinationIndex 3 and length 2, slot 4 gets
                // slot 3 first, then slot 3 gets slot 2.
                if (destinationIndex > sourceIndex)
                {
                    for (var j = length - 1; j >= 0; j--)
                    {
                        destination[destinationIndex + j] = source[sourceIndex + j];
                    }
                }
                else
                {
                    // A copy to the left, or to the same position, runs forward for the same
                    // reason.
                    for (var j = 0; j < length; j++)
                    {
                        destination[destinationIndex + j] = source[sourceIndex + j];
                    }
                }
            }
        }

        /// <summary>
        /// The ICollection&lt;T&gt; variant of the same unwrapping, chosen for generic
        /// destinations.
        /// </summary>
        protected internal static Array TryGetInnerArray(ICollection<T> collection)
        {
            var array = collection as Array;
            if (array != null)
            {
                return array;
            }

            var pa = collection as PreAllocatedListBase<T>;
            if (pa != null)
            {
                IList<T> col = pa;
                while (true)
                {
                    var currentpa = col as PreAllocatedListBase<T>;
                    if (currentpa != null)
                    {
                        col = currentpa._bucket;
                        continue;
                    }

                    var currentArray = col as Array;
                    if (currentArray != null)
                    {
                        return currentArray;
                    }

                    break;
                }
                return null;
            }

            return null;
        }

        /// <summary>
        /// The bucket's Count taken at construction, used as the upper bound in Insert and
        /// InsertRange.
        /// </summary>
        protected int bucketLength;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected int GetCount()
        {
            if (SpecializedListType != SpecializedListType.List)
            {
                return this.takeCount;
            }
            else
            {
                return this._size;
            }
        }
    }
}
