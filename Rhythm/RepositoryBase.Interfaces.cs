/*
 * Implements the untyped IRepository and IXQueryProvider members and the typed IXQueryProvider<T>
 * ones by casting arguments to T or IEnumerable<T> and forwarding to RepositoryBase<T>'s own
 * methods, so a value of another type throws InvalidCastException. The criteria-based paging
 * members build criteria with CreateCriteria, count through a clone of it and then fetch one page.
 */
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;
using Rhythm.Data;
using Rhythm.Data.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm
{
	public partial class RepositoryBase<T> where T : class
	{
		#region IRepository<T>

		void IRepository.Copy(object source, object target)
		{
			Copy((T)source, (T)target);
		}

		void IRepository.Delete(IEnumerable collection)
		{
			Delete((IEnumerable<T>)collection);
		}

		void IRepository.Delete(object obj)
		{
			Delete((T)obj);
		}

		void IRepository.Evict(object obj)
		{
			Evict((T)obj);
		}

		object IRepository.Load(object id)
		{
			return Load(id);
		}

		object IRepository.Load(object id, object obj)
		{
			return Load(id, (T)obj);
		}

		object IRepository.Refresh(object obj)
		{
			return Refresh((T)obj);
		}

		void IRepository.SetIdentifier(object obj, object id)
		{
			SetIdentifier((T)obj, id);
		}

		object IRepository.Merge(object entity)
		{
			return Merge((T)entity);
		}

		/// <summary>
		/// Passes obj to the session without casting it to T.
		/// </summary>
		object IRepository.GetIdentifier(object obj)
		{
			return Session.GetIdentifier(obj);
		}

		void IRepository.Save(IEnumerable collection)
		{
			Save((IEnumerable<T>)collection);
		}

		object IRepository.Save(object obj)
		{
			return Save((T)obj);
		}

		void IRepository.SaveOrUpdate(object obj)
		{
			SaveOrUpdate((T)obj);
		}

		void IRepository.Update(IEnumerable collection)
		{
			Update((IEnumerable<T>)collection);
		}

		void IRepository.Update(object obj)
		{
			Update((T)obj);
		}
		#endregion

		#region IXQueryProvider
		object IXQueryProvider.Get(object id)
		{
			return Get(id);
		}

		/// <summary>
		/// Runs the prebuilt "from" query bound to the current session.
		/// </summary>
		IList<object> IXQueryProvider.List()
		{
			IQuery query = allQuery.GetExecutableQuery(Session);
			return query.List<object>();
		}

		/// <summary>
		/// Null gives null; any other collection is bound as the :identities list of the IN query.
		/// </summary>
		IList<object> IXQueryProvider.List(IEnumerable identities)
		{
			if (identities == null)
			{
				return null;
			}
			IQuery realQuery = inIdentitiesQuery.GetExecutableQuery(Session);
			return realQuery.SetParameterList("identities", identities).List<object>();
		}

		IList<object> IXQueryProvider.List(int firstResult, int maxResults)
		{
			IQuery query = Session.CreateQuery(queryAllString);
			NHibernateQueryExtensions.Limit(query, firstResult, maxResults);
			return query.List<object>();
		}

		IPaginatedResult IXQueryProvider.PageOf(int page, int pageSize)
		{
			return PageOf(queryAllString, page, pageSize);
		}

		/// <summary>
		/// Pages below 1 become 1; page 3 of size 20 starts at row 40. The criteria is cloned
		/// before paging and ordering are set, so the row count covers every match, not one page.
		/// </summary>
		IPaginatedResult IXQueryProvider.PageOf(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings, string[] junctions, string[] orders, int page, int pageSize)
		{
			if (page < 1)
			{
				page = 1;
			}
			int firstResult = (page - 1) * pageSize;
			ICriteria criteria = CreateCriteria(propertyNames, restrictions, valueStrings, junctions);
			ICriteria countCriteria = (ICriteria)((ICloneable)criteria).Clone();
			countCriteria.SetProjection(Projections.RowCount());
			criteria.SetFirstResult(firstResult).SetMaxResults(pageSize);

			if (orders != null && orders.Length != 0)
			{
				AddOrder(criteria, orders);
			}

			// UniqueResult runs the count at once; the page query is a future, never enumerated
			// when total is 0, which leaves data null.
			int total = Convert.ToInt32(countCriteria.UniqueResult(), InvariantCulture);

			var future = criteria.Future<T>();
			var data = total == 0 ? null : future is IList<T> list ? list : future.ToList();
			return new PaginatedResult<T>(page, pageSize, total, data);
		}
		bool IXQueryProvider.Exists(object id)
		{
			return Get(id) != null;
		}

		/// <summary>
		/// Created on first access and reused after.
		/// </summary>
		IQueryableFactory<T> IXQueryProvider<T>.Factory => factory ?? (factory = new QueryableFactory<T>(this));

		PaginatedResult<T> IXQueryProvider<T>.PageOf(System.Linq.Expressions.Expression<Func<T, bool>> expression, int page, int pageSize)
		{
			return PageOf(expression, page, pageSize);
		}

		bool IXQueryProvider<T>.Exists(System.Linq.Expressions.Expression<Func<T, bool>> predicate)
		{
			return Count(predicate) > 0;
		}

		int IXQueryProvider<T>.Count(System.Linq.Expressions.Expression<Func<T, bool>> predicate)
		{
			return Count(predicate);
		}

		/// <summary>
		/// Same steps as the untyped PageOf, with a typed result.
		/// </summary>
		PaginatedResult<T> IXQueryProvider<T>.PageOf(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings, string[] junctions, string[] orders, int page, int pageSize)
		{
			if (page < 1)
			{
				page = 1;
			}
			int firstResult = (page - 1) * pageSize;
			ICriteria criteria = CreateCriteria(propertyNames, restrictions, valueStrings, junctions);
			ICriteria countCriteria = (ICriteria)((ICloneable)criteria).Clone();
			countCriteria.SetProjection(Projections.RowCount());
			criteria.SetFirstResult(firstResult).SetMaxResults(pageSize);

			if (orders != null && orders.Length != 0)
			{
				AddOrder(criteria, orders);
			}

			int total = Convert.ToInt32(countCriteria.UniqueResult(), InvariantCulture);

			var future = criteria.Future<T>();
			var data = total == 0 ? null : future is IList<T> list ? list : future.ToList();
			return new PaginatedResult<T>(page, pageSize, total, data);
		}
		#endregion

		#region IXQueryable<T>
		/// <summary>
		/// Nothing runs until the LINQ query is enumerated.
		/// </summary>
		public IQueryable<T> Query()
		{
			return Session.Query<T>();
		}
		#endregion
	}
}
