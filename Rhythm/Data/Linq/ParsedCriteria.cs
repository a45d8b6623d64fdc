using System.Collections.Generic;
using System.Diagnostics;

namespace Rhythm.Data.Linq {
	[DebuggerDisplay("Page = {Page}, PageSize = {PageSize}, Searches = {Searches.Count}, OrderBys = {OrderBys}")]
	public class ParsedCriteria {

		/// <summary>
		/// Gets or sets the pagination.
		/// </summary>
		/// <value>The pagination.</value>
		public IPagination Pagination {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the searches.
		/// </summary>
		/// <value>The searches.</value>
		public List<ParsedCriterion> Criterions {
			// Has no initializer, so it is null rather than empty until assigned.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the order by.
		/// </summary>
		/// <value>The order by.</value>
		public List<OrderByDef> OrderBys {
			// Also null until assigned, so check it before iterating.
			get;
			set;
		}


	}
}
