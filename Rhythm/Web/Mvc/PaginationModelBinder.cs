using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Rhythm.Data;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Rhythm.Web.Mvc
{
	/// <summary>
	/// Binds an IPagination from the query string: "page"/"pageNumber" with "size"/"pageSize"
	/// give a PagingPagination (page 1 when no page is given), else "skip"/"skipCount" with
	/// "take"/"takeCount" give a Pagination (skip 0 when none is given). Either way at most
	/// MaxTakeCount rows are taken. Without a size or take the result stays unset, so the argument
	/// is null.
	/// </summary>
	public class PaginationModelBinder : IModelBinder
	{
		public static readonly Type ModelType = typeof(IPagination);

		const int MaxTakeCount = 1000;

		static readonly string[] PageKeys = { "page", "pageNumber" };
		static readonly string[] SizeKeys = { "size", "pageSize" };
		static readonly string[] SkipKeys = { "skip", "skipCount" };
		static readonly string[] TakeKeys = { "take", "takeCount" };

		public Task BindModelAsync(ModelBindingContext bindingContext)
		{
			var query = bindingContext.HttpContext.Request.Query;
			try
			{
				if (TryGetInt(query, SizeKeys, out int size))
				{
					TryGetInt(query, PageKeys, out int page);
					bindingContext.Result = ModelBindingResult.Success(new PagingPagination(page < 1 ? 1 : page, size, MaxTakeCount));
				}
				else if (TryGetInt(query, TakeKeys, out int take))
				{
					TryGetInt(query, SkipKeys, out int skip);
					bindingContext.Result = ModelBindingResult.Success(new Pagination(skip, Math.Min(take, MaxTakeCount), MaxTakeCount));
				}
			}
			catch (ArgumentException ex)
			{
				// A size or take below 1, or a negative skip.
				bindingContext.ModelState.TryAddModelError(bindingContext.ModelName, ex.Message);
				bindingContext.Result = ModelBindingResult.Failed();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// The first of the keys present decides; a value that is not an integer counts as absent.
		/// </summary>
		static bool TryGetInt(IQueryCollection query, string[] keys, out int value)
		{
			for (int i = 0; i < keys.Length; i++)
			{
				var raw = (string)query[keys[i]];
				if (raw != null)
				{
					return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
				}
			}
			value = 0;
			return false;
		}
	}
}
