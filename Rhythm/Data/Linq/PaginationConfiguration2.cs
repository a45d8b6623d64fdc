using System.ComponentModel.DataAnnotations;

namespace Rhythm.Data.Linq {
	/// <summary>
	/// Neither size is range-checked here, so zero, negative or mismatched values pass through
	/// unchanged.
	/// </summary>
	public class PaginationConfiguration2 {

		/// <summary>
		/// Gets or sets the size of the page.
		/// </summary>
		/// <value>The size of the page.</value>
		[Display(Name = "列表条数")]
		public int PageSize {
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the size of the maximum page.
		/// </summary>
		/// <value>The size of the maximum page.</value>
		public int MaxPageSize {
			get;
			set;
		}
	}
}
