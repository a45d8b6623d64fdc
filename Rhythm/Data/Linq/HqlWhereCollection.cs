using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
 
namespace Rhythm.Data.Linq {
	[DebuggerDisplay("WhereClause = {WhereClause}, Parameters = {parameters}")]
	public class HqlWhereCollection : ICloneable {

		string whereClause;

		readonly List<object> parameters;

		readonly List<HqlWhere> list;

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlWhereCollection"/> class.
		/// </summary>
		public HqlWhereCollection() {
			parameters = new List<object>();
			list = new List<HqlWhere>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlWhereCollection"/> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public HqlWhereCollection(HqlWhereCollection collection) {
			this.whereClause = collection.whereClause;
			this.parameters = new List<object>(collection.parameters);
			this.list = new List<HqlWhere>(collection.list);
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		public HqlWhereCollection Clone() {
			return new HqlWhereCollection(this);
		}

		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// Gets the where clause.
		/// </summary>
		/// <value>The where clause.</value>
		public string WhereClause {
			get {
				return whereClause;
			}
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public List<object> Parameters {
			get {
				return parameters;
			}
		}



		/// <summary>
		/// Ands the current instance and a specified other filter and
		/// assigns the result to the current instance.
		/// </summary>
		/// <param name="item">Hql filter to and with the current filter.</param>
		/// <returns>A reference to the updated builder instance.</returns>
		public HqlWhereCollection And(HqlWhere item) {
			Add(item, JunctionType.And);
			return this;
		}

		/// <summary>
		/// Ors the current instance and a specified other filter and
		/// assigns the result to the current instance.
		/// </summary>
		/// <param name="item">Hql filter to or with the current filter.</param>
		/// <returns>A reference to the updated builder instance.</returns>
		public HqlWhereCollection Or(HqlWhere item) {
			Add(item, JunctionType.Or);
			return this;
		}


		public HqlWhereCollection And(string hqlWhere) {
			Add(new HqlWhere(hqlWhere), JunctionType.And);
			return this;
		}

		public HqlWhereCollection Or(string hqlWhere) {
			Add(new HqlWhere(hqlWhere), JunctionType.Or);
			return this;
		}

		public HqlWhereCollection And(string hqlWhere, object parameter) {
			Add(new HqlWhere(hqlWhere, parameter), JunctionType.And);
			return this;
		}

		public HqlWhereCollection Or(string hqlWhere, object parameter) {
			Add(new HqlWhere(hqlWhere, parameter), JunctionType.Or);
			return this;
		}


		/// <summary>
		/// Adds a specified other filter to the current instance with the given junction.
		/// </summary>
		/// <param name="item">Hql filter to add to the current filter.</param>
		/// <returns>A reference to the updated builder instance.</returns>
		public HqlWhereCollection Add(HqlWhere item, JunctionType junction) {
			if(item.IsNull()) {
				throw new ArgumentNullException("item");
			}
			if(string.IsNullOrEmpty(item.WhereClause)) {
				throw new ArgumentException("item.Where");
			}

			list.Add(item);
			string wc;
			var childrenWc = item.Children;
			if(childrenWc == null || childrenWc.Count == 0) {
				wc = item.WhereClause;
			}
			else {
				var sb = new StringBuilder(childrenWc.Count * 10);
				sb.Append(" (");
				sb.Append(childrenWc[0].WhereClause);
				if(childrenWc[0].Parameters != null) {
					this.parameters.AddRange(childrenWc[0].Parameters);
				}
				for(var i = 1; i < childrenWc.Count; i++) {
					var h = childrenWc[i];
					sb.Append(" " + ((JunctionType?)h.JunctionType ?? JunctionType.And).ToString() + " ");
					sb.Append(h.WhereClause);
					if(h.Parameters != null) {
						this.parameters.AddRange(h.Parameters);
					}
				}

				sb.Append(") ");
				wc = sb.ToString();
			}
			if(this.whereClause == null) {
				this.whereClause = wc;
			}
			else {
				this.whereClause = this.whereClause + " " + junction.ToString() + " (" + wc + ") ";
			}
			if(item.Parameters != null && item.Parameters.Count > 0) {
				this.parameters.AddRange(item.Parameters);
			}
			return this;
		}

		/// <summary>
		/// Ands the current instance and a specified other filter and
		/// assigns the result to the current instance.
		/// </summary>
		/// <param name="filters">Hql filter to and with the current filter.</param>
		/// <returns>A reference to the updated builder instance.</returns>
		public HqlWhereCollection And(HqlWhereCollection filters) {
			if(filters == null) {
				throw new ArgumentNullException("filters");
			}
			for(int i = 0, n = filters.list.Count; i < n; i++) {
				var filter = filters.list[i];
				this.Add(filter, (filter.JunctionType ?? JunctionType.And));
			}
			return this;
		}
	}
}
