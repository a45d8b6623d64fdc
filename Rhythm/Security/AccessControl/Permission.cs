/*
 * Defines a permission that ties an identity to one operation and a map of rights values keyed by
 * type. PermissionGroup exposes a key and its permission list as an IGrouping, the shape that
 * AccessControlManager's bulk Update takes.
 */
using System;
using System.Collections.Generic;
using Rhythm.IO;

namespace Rhythm.Security.AccessControl
{
	public class Permission:IFormattable
	{
		public int Id
		{
			get;set;
		}

		public	string IdentityId
		{
			get;set;
		}

		public IOperation Operation
		{
			get;set;
		}


		/// <summary>
		/// Handlers look up their own value by type here, e.g. FeatureAuthorization under its own
		/// type.
		/// </summary>
		public Dictionary<Type,object> Rights
		{
			get;set;
		}

		public Type AuthorizationType
		{
			get;set;
		}

		public	override string ToString ()
		{
			return string.Format ("[Permission: Operation={0}, Rights={1}, Authorization={2}]", Operation, Rights, AuthorizationType);
		}

		/// <summary>
		/// A null format gives the default object text; DisplayName and EventTitle give the
		/// operation's text, or null without an operation; any other format throws FormatException.
		/// </summary>
		public virtual string ToString(string format, IFormatProvider formatProvider)
		{
			if(format==null)
				return base.ToString();
			switch (format) {
				case "DisplayName":
				case "EventTitle":
					{
						return Operation==null?null:Operation.ToString();
					}
				default:
					throw new FormatException(string.Format ("The {0} format string is not supported.", format));
			}

		}
	}

	public class PermissionGroup:System.Linq.IGrouping<string,Permission>
	{
		public string Key
		{
			get;set;
		}
		
		public	IList<Permission> Permissions{get;set;}
		
		public IEnumerator<Permission> GetEnumerator ()
		{
			// Returns null rather than an empty enumerator when Permissions is unset.
			return Permissions==null?null:Permissions.GetEnumerator ();
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return Permissions==null?null:Permissions.GetEnumerator ();
		}
	}
}
