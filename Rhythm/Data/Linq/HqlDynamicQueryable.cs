using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq {

	/// <seealso cref="Rhythm.Data.Linq.DynamicQueryable{T}" />
	public class HqlDynamicQueryable<T> : DynamicQueryable<T> where T : class {

		private HqlQueryableImplementor<T> implementor;

		/// <summary>
		/// Initializes a new instance of the <see cref="HqlDynamicQueryable{T}"/> class.
		/// </summary>
		/// <param name="implementor">The implementor.</param>
		public HqlDynamicQueryable(HqlQueryableImplementor<T> implementor)
			: base(new DynamicQueryProvider<T>(implementor, implementor)) {
			this.implementor = implementor;
		}

		/// <summary>Executes a query and returns a paginated list from the results.</summary>
		/// <param name="pageNumber">The page number.</param>
		/// <param name="pageSize">Size of the page.</param>
		/// <returns>
		/// A paginated list from the results.
		/// </returns>
		public PaginatedResult<T> PageOf(int pageNumber, int pageSize) {
			if(pageNumber < 0) {
				throw new ArgumentException("pageNumber must greater than 0", nameof(pageNumber));
			}
			if(pageSize <= 0) {
				throw new ArgumentException("pageSize must greater than 1", nameof(pageSize));
			}
			return this.PageOf(new PagingPagination(pageNumber, pageSize, 1000));
		}

		/// <summary>
		/// Pages the of.
		/// </summary>
		/// <param name="pagination">The pagination.</param>
		/// <returns>
		/// A paginated list from the results.
		/// </returns>
		public PaginatedResult<T> PageOf(IPagination pagination) {

			return implementor.ToPaginatedList(pagination ?? new Pagination(0, 100, 1000));
		}


		/// <summary>
		/// Pages the of.
		/// </summary>
		/// <param name="criteria">The criteria.</param>
		/// <returns>
		/// A paginated list from the results.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">Pagination</exception>
		public PaginatedResult<T> PageOf(AdvancedCriteriaDef criteria) {

			if(criteria == null) {
				throw new ArgumentNullException(nameof(criteria));
			}
			if(criteria.Pagination == null) {
				throw new ArgumentNullException("Pagination");
			}
			var takeCount = criteria?.Pagination?.TakeCount;
			if(!takeCount.HasValue) {
				throw new ArgumentException("takeCount must greater than 1", nameof(criteria.Pagination.TakeCount));
			}

			return this.PageOf(criteria, takeCount.Value);
		}

		/// <summary>
		/// Pages the of.
		/// </summary>
		/// <param name="criteria">The criteria.</param>
		/// <param name="takeCount">The take count.</param>
		/// <returns>
		/// A paginated list from the results.
		/// </returns>
		public PaginatedResult<T> PageOf(AdvancedCriteriaDef criteria, int takeCount) {

			if(criteria == null) {
				throw new ArgumentNullException(nameof(criteria));
			}

			if(takeCount <= 0) {
				throw new ArgumentException("takeCount must greater than 1", nameof(takeCount));
			}
			if(criteria != null) {
				if(criteria.Pagination == null) {
					criteria.Pagination = new Pagination(0, takeCount, 1000);
				}
				else {
					criteria.Pagination.TakeCount = takeCount;
				}
				if(criteria.Criterions != null) {
					this.Where(criteria.Criterions);
				}
				return implementor.ToPaginatedList(criteria.Pagination);
			}
			else {
				return implementor.ToPaginatedList(new Pagination(0, takeCount, 1000));
			}
		}

		public HqlDynamicQueryable<T> Where(Expression<Func<T, bool>> expression) {
			implementor.Where(this, expression);
			return this;
		}


		/// <summary>
		/// 设置默认条件
		/// </summary>
		public HqlDynamicQueryable<T> Where(params CriterionDef[] criterions) {
			Where((IList<CriterionDef>)criterions);
			return this;
		}


		public HqlDynamicQueryable<T> Or(Expression<Func<T, bool>> expression) {
			implementor.Or(expression);
			return this;
		}

		public HqlDynamicQueryable<T> And(Expression<Func<T, bool>> expression) {
			implementor.Where(this, expression);
			return this;
		}

		public HqlDynamicQueryable<T> And(AdvancedCriteriaDef criteria) {
			if(criteria != null) {
				Where(criteria);
			}
			return this;
		}

		/// <summary>
		/// 设置默认条件
		/// </summary>
		public HqlDynamicQueryable<T> Where(AdvancedCriteriaDef criteria) {
			if(criteria != null) {
				var items = criteria.Criterions;
				if(items != null && items.Count > 0) {
					Where(items);
				}
				var p = criteria.Pagination;
				if(p != null) {
					implementor.SetPagination(p);
				}

			}
			return this;
		}

		/// <summary>
		/// 设置默认条件。
		/// </summary>
		public HqlDynamicQueryable<T> Where(IList<CriterionDef> criterions) {
			if(criterions == null) {
				throw new ArgumentNullException("criterions");
			}
			if(criterions.Count == 0) {
				return this;
			}
			var r = UT.Parse(criterions);
			UT.AddCriterions(implementor.defaultWc, r);
			return this;
		}

		/// <summary>
		/// 设置默认条件。
		/// </summary>
		public HqlDynamicQueryable<T> Where(HqlWhereCollection hql) {
			if(hql == null) {
				throw new ArgumentNullException("hql");
			}
			implementor.defaultWc = hql;

			return this;
		}

		/// <summary>
		/// 设置默认条件。
		/// </summary>
		public HqlDynamicQueryable<T> Where(HqlWhere hql) {
			if(hql.IsNull()) {
				throw new ArgumentNullException("hql");
			}
			implementor.And(hql);
			return this;
		}

		public HqlDynamicQueryable<T> Where(string queryString, params object[] parameters) {
			if(queryString == null) {
				throw new ArgumentNullException("queryString");
			}
			implementor.And(new HqlWhere(queryString, parameters == null ? null : parameters.ToList()));
			return this;
		}

		/// <summary>
		/// 设置默认排序方式
		/// </summary>
		public HqlDynamicQueryable<T> DefaultOrderBy(Expression<Func<T, object>> expression) {
			if(expression == null) {
				throw new ArgumentNullException("expression");
			}
			implementor.DefaultOrderBy(expression);
			return this;
		}

		public HqlDynamicQueryable<T> DefaultOrderByDesc<TKey>(Expression<Func<T, TKey>> expression) {
			if(expression == null) {
				throw new ArgumentNullException("expression");

			}
			implementor.DefaultOrderByDescending(expression);
			return this;
		}

		public HqlDynamicQueryable<T> DefaultOrderByDescending<TKey>(Expression<Func<T, TKey>> expression) {
			if(expression == null) {
				throw new ArgumentNullException("expression");
			}
			implementor.DefaultOrderByDescending(expression);
			return this;
		}

		/// <summary>
		/// Creates a new HQL queryable source and applies the specified ordering to it.
		/// </summary>
		/// <param name="expression">The expression used to build the ordering.</param>
		/// <returns>An <see cref="DynamicQueryable{T}" /> applied to the sort ordering.</returns>
		/// <exception cref="ArgumentNullException">expression</exception>
		public HqlDynamicQueryable<T> OrderBy(Expression<Func<T,object>> expression) {
			if(expression == null) {
				throw new ArgumentNullException("expression");
			}
			implementor.OrderBy(null,expression);
			return this;
		}

		/// <summary>
		/// Sets the order by clause to the specified expression.
		/// </summary>
		/// <param name="order">The order.</param>
		/// <returns>An <see cref="HqlDynamicQueryable{T}" /> to continue fluid query improvisation.</returns>
		/// <exception cref="System.ArgumentNullException">order</exception>
		public HqlDynamicQueryable<T> OrderBy(string order) {
			if(order == null) {
				throw new ArgumentNullException(nameof(order));
			}
			implementor.OrderBy(order);
			return this;
		}

	}
}
