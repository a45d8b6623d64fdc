using System;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq {
	/// <summary>
	/// Defines a rendered HQL order-by
	/// </summary>
	public class OrderByExpression {

		/// <summary>
		/// Gets or sets the property.
		/// </summary>
		/// <value>The property.</value>
		public LambdaExpression Expression {
			get;
			set;
		}


		/// <summary>
		/// Gets the type of the order.
		/// </summary>
		/// <value>The type of the order.</value>
		public OrderDirection Direction {
			get;
			set;
		}

		/// <summary>
		/// Applies this ordering to a query and returns the reordered query. As a field with no
		/// initializer, it stays null until assigned.
		/// </summary>
		internal Func<IQueryable,IQueryable> SetOrder;
	}
}
