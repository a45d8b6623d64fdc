using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhythm.Collections.Specialized
{
	/// <summary>
	/// 基于 <see cref="System.Collections.Generic.IList`1"/> 可提供枚举的一段范围
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class RangeEnumerator<T> : IEnumerator<T>
	{
        /// <summary>
        /// <see cref="System.Collections.Generic.IList`1"/> 对象的引用
        /// </summary>
        private IList<T> _list;

		/// <summary>
		/// 范围的起始索引
		/// </summary>
		private readonly int _startIndex;

		/// <summary>
		/// 范围的结束索引
		/// </summary>
		private readonly int _endIndex;

		/// <summary>
		/// 当前索引
		/// </summary>
		private int _index;

		/// <summary>
		/// 当前值
		/// </summary>
		private T current;

		/// <summary>
		/// endIndex is exclusive: startIndex 2 and endIndex 5 yield items 2, 3 and 4. Indices are
		/// not checked here; only the list indexer sees them.
		/// </summary>
		public RangeEnumerator(IList<T> list, int startIndex, int endIndex)
		{
			this._list = list;
			this._startIndex = startIndex;
			this._index = startIndex;
			this._endIndex = endIndex;
		}

		/// <summary>
		/// 返回位于枚举数当前位置处的元素。
		/// </summary>
		public T Current
		{
			// Holds the item last read by MoveNext; before the first call it is default(T).
			get { return current; }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		/// <summary>
		/// 释放由 <see cref="RangeEnumerator{T}"/> 使用的所有资源。
		/// </summary>
		public void Dispose()
		{
			// Only the list reference is dropped; MoveNext with items left then throws
			// NullReferenceException.
			this._list = null;
		}

		/// <summary>
		/// 将枚举数推进到集合的下一个元素。
		/// </summary>
		/// <returns>如果枚举数已成功地推进到下一个元素，则为 true；如果枚举数越过集合的结尾，则为 false。</returns>
		public bool MoveNext()
		{
			// A startIndex at or past endIndex gives an empty range.
			if (this._index >= this._endIndex)
			{
				return false;
			}
			this.current = this._list[this._index];
			// Advancing after the read keeps _index on the next item to return.
			this._index++;
			return true;
		}

		/// <summary>
		/// 将枚举数设置为其初始位置，该位置位于集合中第一个元素之前。
		/// </summary>
		public void Reset()
		{
			// Only the index is rewound; Current keeps the last returned value.
			this._index = this._startIndex;
		}
	}

	/// <summary>
	/// 一个可枚举的范围集合
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <remarks>
	/// <para>该类型的原始存储是一个 <see cref="System.Collections.Generic.IList`1"/> 对象。</para>
	/// <para>该类型提供一种只读枚举的方式。</para>
	/// </remarks>
    public class RangeList<T> : PreAllocatedListBase<T>
    {
        /// <summary>
		/// 构造新的对象
		/// </summary>
		/// <param name="bucket"></param>
		/// <param name="startIndex"></param>
		/// <param name="takeCount"></param>
        public RangeList(IList<T> bucket, int startIndex, int takeCount)
            : base(bucket, startIndex, takeCount, SpecializedListType.Range) { }

    }
}
