/*
 * Bridges the non-generic ICombiner to the typed overloads: the explicit members cast each
 * argument to T and call the abstract methods, and a null collection gives null.
 */
using System.Collections;
using System.Collections.Generic;

namespace Rhythm.Security.AccessControl
{
	public abstract class CombinerBase<T>:ICombiner<T>
	{
		public abstract T Combine(IEnumerable<T> collection);

		public abstract T Combine(T obj1,T obj2);

		object ICombiner.Combine(IEnumerable collection)
		{
			if(collection==null)
			{
				return null;
			}
			var arr=new List<T>();
			foreach (var item in collection) {
				// An item that is not a T throws InvalidCastException.
				arr.Add((T)item);
			}
			return Combine(arr);
		}

		object ICombiner.Combine(object obj1, object obj2)
		{
			return Combine((T)obj1,(T)obj2);
		}
	}
}
