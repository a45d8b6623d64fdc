/*
 * Holds one identity's permissions in a dictionary keyed by each permission's Operation, so an
 * operation has at most one permission. The same data is exposed as a collection of permissions
 * and as an operation-to-permission dictionary, and both views read and write the one map.
 * ContainsPermission and TryGetPermission answer false at once on an empty set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics.CodeAnalysis;


namespace Rhythm.Security.AccessControl
{
	public class PermissionSet:ICollection<Permission>,IDictionary<IOperation,Permission>
	{
		int count;
		readonly Dictionary<IOperation,Permission> map;

		public PermissionSet ()
		{
			this.map=new Dictionary<IOperation, Permission> ();
		}

		/// <summary>
		/// Counts the sequence first to size the map, then enumerates it again to add the items.
		/// </summary>
		public PermissionSet (IEnumerable<Permission>collection)
		{
			if(collection==null)
			{
				throw new ArgumentNullException("collection");
			}
			this.map=new Dictionary<IOperation, Permission> (collection.Count());
			this.AddRange(collection);
			this.count=map.Count;
		}

		public PermissionSet (int capacity)
		{
			map=new Dictionary<IOperation, Permission> (capacity);
		}

		/// <summary>
		/// Keys on permission.Operation: a second permission for the same operation makes
		/// Dictionary.Add throw ArgumentException, and a null Operation throws
		/// ArgumentNullException.
		/// </summary>
		public void Add(Permission permission)
		{
			map.Add(permission.Operation,permission);
			count++;
		}

		public  void AddRange(PermissionSet collection)
		{
			if(collection==null)
			{
				throw new ArgumentNullException("collection");
			}
			// An exception partway through leaves the earlier items added.
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}

		public  void AddRange(IEnumerable<Permission> collection)
		{
			if(collection==null)
			{
				throw new ArgumentNullException("collection");
			}
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}

		public bool ContainsPermission(IOperation action)
		{
			// The empty check returns false before the lookup, so on an empty set even a null
			// action gives false instead of throwing.
			if(map.Count==0) return false;
			return map.ContainsKey(action);
		}

		public bool TryGetPermission(IOperation actionType,out Permission permission)
		{
			
			if(map.Count==0)
			{
				permission=null;
				return false;
			}
			return map.TryGetValue(actionType,out permission);


		}
#region ICollection<Permission> Members
		
		
		
		/// <summary>
		/// Reads the map's count directly.
		/// </summary>
		public int Count
		{
			get
			{
				return map.Count;
			}
		}
		
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		
		public void Clear()
		{
			map.Clear();
			count=map.Count;
		}
		
		/// <summary>
		/// Searches the values linearly by their own equality, not by operation.
		/// </summary>
		public bool Contains(Permission item)
		{
			return map.ContainsValue(item);
		}
		
		public void CopyTo(Permission[] array,int arrayIndex)
		{
			if(array==null)
			{
				throw new ArgumentNullException("array");
			}
			map.Values.CopyTo(array,arrayIndex);
		}
		
		/// <summary>
		/// Removes whatever is stored under item.Operation, whether or not it equals item.
		/// </summary>
		public bool Remove(Permission item)
		{
			if(map.Remove(item.Operation))
			{
				count=map.Count;
				return true;
			}
			return false;
		}
		
		public IEnumerator<Permission> GetEnumerator()
		{
			return map.Values.GetEnumerator();
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return map.Values.GetEnumerator();
		}
#endregion


		ICollection<IOperation> IDictionary<IOperation,Permission>.Keys { get { return map.Keys; } }
		ICollection<Permission> IDictionary<IOperation,Permission>.Values { get { return map.Values; } }


		/// <summary>
		/// The getter throws KeyNotFoundException for an absent operation; the setter adds or
		/// replaces without checking value.Operation against key.
		/// </summary>
		public Permission this[IOperation key]
		{
			get
			{
				return map[key];
			}
			set
			{
				map[key]=value;
			}
		}

		/// <summary>
		/// The key is given separately here, so it need not match value.Operation.
		/// </summary>
		public void Add(IOperation key,Permission value)
		{
			map.Add(key, value);
			count=map.Count;
		}



		public bool ContainsKey(IOperation key)
		{
			return map.ContainsKey(key);
		}


		bool IDictionary<IOperation,Permission>.Remove(IOperation key)
		{
			return map.Remove(key);
		}


		bool IDictionary<IOperation,Permission>.TryGetValue(IOperation key, out Permission value)
		{
			return map.TryGetValue(key,out value);
		}

		/// <summary>
		/// The key-value forms pass straight through to the inner dictionary.
		/// </summary>
		void ICollection<KeyValuePair<IOperation,Permission>>.Add(KeyValuePair<IOperation, Permission> item)
		{
			((ICollection<KeyValuePair<IOperation,Permission>>)map).Add(item);
		}

		bool ICollection<KeyValuePair<IOperation,Permission>>.Contains(KeyValuePair<IOperation, Permission> item)
		{
			return ((ICollection<KeyValuePair<IOperation,Permission>>)map).Contains(item);
		}

		void ICollection<KeyValuePair<IOperation,Permission>>.CopyTo(KeyValuePair<IOperation, Permission>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<IOperation,Permission>>)map).CopyTo(array,arrayIndex);
		}

		bool ICollection<KeyValuePair<IOperation,Permission>>.Remove(KeyValuePair<IOperation, Permission> item)
		{
			var result= ((ICollection<KeyValuePair<IOperation,Permission>>)map).Remove(item);
			if(result)
			{
				count=map.Count;
				return true;
			}
			return false;
		}
		IEnumerator<KeyValuePair<IOperation,Permission>> IEnumerable<KeyValuePair<IOperation,Permission>>.GetEnumerator()
		{
			return ((IEnumerable<KeyValuePair<IOperation,Permission>>)map).GetEnumerator();
		}
	}
}
