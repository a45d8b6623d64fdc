using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Rhythm.Data.Linq {
	[DebuggerDisplay("WhereClause = {WhereClause}, JunctionType = {JunctionType}, Parameters = {Parameters}")]
	public struct HqlWhere {

		readonly List<HqlWhere> children;

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlWhere"/> class.
		/// </summary>
		/// <param name="hql">The hql.</param>
		public HqlWhere(string hql, JunctionType? junctionType = null, List<HqlWhere> children = null) : this(hql, (IEnumerable<object>)null, junctionType, children) {

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlWhere"/> class.
		/// </summary>
		/// <param name="hql">The hql.</param>
		/// <param name="parameter">value list.</param>
		public HqlWhere(string hql, object parameter, JunctionType? junctionType = null, List<HqlWhere> children = null) : this(hql, new object[] { parameter }, junctionType, children) {

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlWhere"/> class.
		/// </summary>
		/// <param name="hql">The hql.</param>
		/// <param name="parameters">value list.</param>
		public HqlWhere(string hql, IEnumerable<object> parameters, JunctionType? junctionType = null, List<HqlWhere> children = null) {

			this.children = children;
			this.JunctionType = junctionType;
			WhereClause = hql;
			Parameters = parameters == null ? null : parameters.ToList();
		}

		/// <summary>
		/// Gets the hql.
		/// </summary>
		/// <value>The hql.</value>
		public string WhereClause {
			get;
			private set;
		}

		/// <summary>
		/// Gets the JunctionType.
		/// </summary>
		public JunctionType? JunctionType {
			get;

			set;
		}

		/// <summary>
		/// Gets the commandText values.
		/// </summary>
		/// <value>The values.</value>
		public List<object> Parameters {
			get;
			private set;
		}

		public List<HqlWhere> Children {
			get {
				return children;
			}
		}

		/// <summary>
		/// True for the default value, which has no where clause.
		/// </summary>
		public bool IsNull() {
			return WhereClause == null;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
		public override int GetHashCode() {
			var s = WhereClause;
			if (s != null) {
				return s.GetHashCode();
			}
			return base.GetHashCode();
		}

	}

}
