using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhythm.Collections.Specialized
{
	/// <summary>
	/// 基于 <see cref="System.Collections.Generic.IList`1"/> 可将原始集合数据按自定义的规则转换后呈现的集合
	/// </summary>
	/// <typeparam name="TSource"></typeparam>
	/// <typeparam name="TTarget"></typeparam>
	/// <remarks>
	/// <para>该类型的原始存储是一个 <see cref="System.Collections.Generic.IList`1"/> 对象。</para>
	/// <para>该类型提供一种只读枚举和（只读的）随机访问的方式。</para>
	/// </remarks>
	public class SegmentList<TSource,TTarget> : IList<TTarget>
    {
        int startIndex;
        int _takeCount;

		/// <summary>
		/// 原始的、真实的数据集合
		/// </summary>
        IList<TSource> _bucket;

		/// <summary>
		/// 获取器
		/// </summary>
        Func<TSource, TTarget> _getter;

		/// <summary>
		/// 设置器
		/// </summary>
        Action<TTarget> _setter;

		/// <summary>
		/// 原始的、真实的数据集合
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
        public IList<TSource> SourceList { get { return this._bucket; } }

		/// <summary>
		/// 构造新的对象
		/// </summary>
		/// <param name="bucket">原始的、真实的数据集合</param>
		/// <param name="startIndex">呈现截止的起始索引号</param>
		/// <param name="takeCount">此集合包含的数据数量</param>
		public SegmentList(IList<TSource> bucket, Func<TSource, TTarget> getter, int startIndex, int takeCount)
        {
            if (takeCount == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(takeCount), nameof(takeCount) + " should greater than Zero");
            }
			if (bucket == null)
            {
                throw new ArgumentNullException(nameof(bucket));
            }

            int listCount = bucket.Count;
            if (listCount == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(listCount), nameof(listCount) + " should greater than takeCount");
            }

            if (startIndex >= listCount)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex), nameof(startIndex) + " should greater or equals listCount");
            }

            if (takeCount > listCount - startIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex), nameof(takeCount) + " should greater than listCount - startIndex");
            }

            this._bucket = bucket;
            this.startIndex = startIndex;
            this._takeCount = takeCount;
            this._getter = getter;
        }

		/// <summary>
		/// 检索指定索引处的元素。
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public TTarget this[int i]
		{
			get
			{
				return this._getter(this._bucket[this.startIndex + i]);
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// 集合包含的数据的数量
		/// </summary>
		public int Count
		{
			get
			{
				return this._takeCount;
			}
		}

		/// <summary>
		/// 获取一个固定值
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 将某项添加到集合
		/// </summary>
		/// <param name="item"></param>
		public void Add(TTarget item)
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// 从 ICollection`1 中移除所有项
		/// </summary>
		public void Clear()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// 确定集合是否包含特定值
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(TTarget item)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// 从特定的 ICollection`1 索引处开始，将对象的元素复制到一个 Array 中。
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(TTarget[] array, int arrayIndex)
		{
            // Each item goes through the getter, since the bucket holds TSource, not TTarget.
            int length = Math.Min(array.Length - arrayIndex, this._takeCount);
            for (int i = 0; i < length; i++)
            {
                array[arrayIndex + i] = this._getter(this._bucket[this.startIndex + i]);
            }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// 以强类型化 IEnumerator 的形式返回循环访问集合的枚举数。
		/// </summary>
		/// <returns></returns>
		public IEnumerator<TTarget> GetEnumerator()
		{
			return new RangeEnumerator<TSource, TTarget>(this._bucket, this.startIndex, this.startIndex + this._takeCount,this._getter);
		}

		/// <summary>
		/// 确定 IList`1 中特定项的索引。
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int IndexOf(TTarget item)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// 将某项插入指定集合索引处。
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		public void Insert(int index, TTarget item)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// 从 System.Collections.Generic.ICollection`1 中移除特定值的第一个匹配项。
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Remove(TTarget item)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// 移除 IList`1 上指定索引处的项。
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// 基于 <see cref="System.Collections.Generic.IList`1"/> 可提供 <typeparamref name="TTarget"/> 的枚举的一段范围
	/// </summary>
	/// <typeparam name="TSource"></typeparam>
	/// <typeparam name="TTarget"></typeparam>
	public class RangeEnumerator<TSource,TTarget> : IEnumerator<TTarget>
    {
        /// <summary>
        /// 原始的、真实的数据集合
        /// </summary>
        IList<TSource> _list;

        /// <summary>
        /// 枚举起始索引
        /// </summary>
        readonly int _startIndex;

        /// <summary>
        /// 枚举结束索引
        /// </summary>
        readonly int _endIndex;

        /// <summary>
        /// 当前索引
        /// </summary>
        int _index;

		/// <summary>
		/// 当前值
		/// </summary>
		TTarget current;

		/// <summary>
		/// 获取器
		/// </summary>
		readonly Func<TSource, TTarget> _getter;

		public RangeEnumerator(IList<TSource> list, int startIndex, int endIndex, Func<TSource, TTarget> getter)
		{
            this._getter = getter;
            this._list = list;
            this._startIndex = startIndex;
            this._index = startIndex;
            this._endIndex = endIndex;
        }

		/// <summary>
		/// 返回位于枚举数当前位置处的元素。
		/// </summary>
		public TTarget Current
		{
			get { return this.current; }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}


		/// <summary>
		/// 释放由 <see cref="RangeEnumerator{TSource,TTarget}"/> 使用的所有资源。
		/// </summary>
		public void Dispose()
		{
			this._list = null;
		}

		/// <summary>
		/// 将枚举数推进到集合的下一个元素。
		/// </summary>
		/// <returns>如果枚举数已成功地推进到下一个元素，则为 true；如果枚举数越过集合的结尾，则为 false。</returns>
		public bool MoveNext()
		{
            if (this._index < this._endIndex)
            {
                this.current = this._getter(this._list[this._index]);
                this._index++;
                return true;
            }
            return false;
		}

		/// <summary>
		/// 将枚举数设置为其初始位置，该位置位于集合中第一个元素之前。
		/// </summary>
		public void Reset()
		{
			this._index = this._startIndex;
		}
	}

	/// <summary>
	/// 浅拷贝集合。该类型提供创建新集合、改变特定索引元素值的功能，同时不会改变底层存储的数据；特别适用于同一集合同时导出在不同格式、且需使用不同的索引次序的情况。
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <remarks>
	/// <para>该类型的原始存储是一个 <see cref="System.Collections.Generic.IList`1"/> 对象。</para>
	/// <para>该类型提供一种只读枚举和（只读的）随机访问的方式。</para>
	/// </remarks>
	public class ShadowCopyList<T> : PreAllocatedListBase<T>, System.Collections.IList
    {
        Dictionary<int, T> changes;

		/// <summary>
		/// 构造新的对象
		/// </summary>
		/// <param name="bucket">原始数据容器</param>
		/// <param name="startIndex">起始索引</param>
		/// <param name="takeCount">此集合包含的数据数量</param>
		public ShadowCopyList(IList<T> bucket, int startIndex, int takeCount)
            : base(bucket, startIndex, takeCount, SpecializedListType.Range) { }

		/// <summary>
		/// 检索指定索引处的元素。
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public T this[int i]
		{
			get
			{
                T value = default(T) ;
                if(this.changes != null && this.changes.TryGetValue(i, out value))
                {
                   return value;
                }
				return this._bucket[startIndex + i];
			}
            set
            {
                if (changes == null)
                {
                    changes = new Dictionary<int, T>();
                }

                changes[i] = value;
            }
        }

		object System.Collections.IList.this[int index] 
        {
            get
            {
				return this[index];
            }
			set
            {
				this[index] = (T)value;
            }
		}


		/// <summary>
		/// 返回循环访问集合的枚举数。
		/// </summary>
		/// <returns></returns>
		public new System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            if(this.changes != null && this.changes.Count!=0)
            {
                return new RangeEnumerator<T>(this,0,GetCount());
            }
            else
            {
                return new RangeEnumerator<T>(this._bucket,startIndex,startIndex+GetCount());
            }

        }

    }

}
