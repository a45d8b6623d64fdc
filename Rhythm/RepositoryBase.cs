/*
 * Repository for one mapped entity type T on NHibernate: the constructor reads T's class metadata
 * and prebuilds HQL strings and detached queries, and each operation runs on the session that
 * Session resolves at call time. Writes pass entityName, so the mapped entity name picks the
 * persister. Static state, such as the Properties map used by criteria parsing, is built once per
 * closed type T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Impl;
using NHibernate.Metadata;
using NHibernate.Type;
using NHibernate.Linq;
using NHibernate.Util;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Rhythm.Globalization;
using Rhythm.Logging;
using static Rhythm.Utils;

namespace Rhythm
{
	/// <summary>
	/// 仓储层
	/// </summary>
	/// <typeparam name="T">实体类</typeparam>
	[SuppressMessage("ReSharper", "InvertIf")]
	[SuppressMessage("ReSharper", "UnusedParameter.Local")]
	[SuppressMessage("ReSharper", "UnusedParameter.Local")]
	public partial class RepositoryBase<T> : INHibernateRepository<T>, IRepository<T>, IRepository, IXQueryProvider, IXQueryProvider<T> where T : class
	{
		/// <summary>
		/// Keeps junction upper-casing and count conversion independent of the thread's culture.
		/// </summary>
		private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
		protected static readonly ILogger Logger = Log.For(MethodBase.GetCurrentMethod().DeclaringType);

		protected readonly ISessionFactory sessionFactory;
		protected readonly ISessionAccessor _sessionAccessor;
		/// <summary>
		/// Null at construction means T has no mapping, and construction fails.
		/// </summary>
		protected internal readonly IClassMetadata ClassMetadata;
		protected readonly IType identifierType;
		protected readonly string identifierPropertyName;
		protected readonly string entityName;

		private readonly string queryAllString;
		private readonly DetachedQuery existsByIdQuery;
		/// <summary>
		/// Built once in the constructor and bound to the current session per call through
		/// GetExecutableQuery.
		/// </summary>
		private readonly DetachedQuery allQuery;
		private readonly DetachedQuery allCountQuery;
		private readonly DetachedQuery inIdentitiesQuery;

		private Localization localization;
		private QueryableFactory<T> factory;

		private static readonly Type stringType = TypeTable<string>.Type;
		/// <summary>
		/// Static fields of a generic class exist once per closed type, so each T has its own.
		/// </summary>
		protected static readonly Type persistentClass = TypeTable<T>.Type;
		/// <summary>
		/// Must follow persistentClass, which this initializer reads; static initializers run in
		/// textual order.
		/// </summary>
		protected static readonly Dictionary<string, PropertyInfo> Properties = GetProperties(persistentClass);
		#region 静态方法
		/// <summary>
		/// Keeps one PropertyInfo per name when hiding with new yields several: one declared on T
		/// wins, else a later one replaces the stored one if its declaring type derives from the
		/// stored one's. Base.Id hidden by Mid.Id maps to Mid.Id in either order.
		/// </summary>
		private static Dictionary<string, PropertyInfo> GetProperties(Type type)
		{
			PropertyInfo[] perperties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			Dictionary<string, PropertyInfo> dictionary = new Dictionary<string, PropertyInfo>(perperties.Length);

			for (int i = 0; i < perperties.Length; i++)
			{
				PropertyInfo p = perperties[i];
				string propertyName = p.Name;
				if (dictionary.TryGetValue(propertyName, out PropertyInfo property))
				{
					var declaringType = p.DeclaringType;
					if (declaringType == type)
					{
						dictionary[p.Name] = p;
						continue;
					}
					if (property.DeclaringType.IsAssignableFrom(declaringType))
					{
						dictionary[p.Name] = p;
					}
				}
				else
				{
					dictionary.Add(p.Name, p);
				}
			}
			return dictionary;
		}

		private static readonly char[] propertyLevelSplitter = { '_', '.' };

		protected IQuery CreateQuery(string queryString)
		{
			return Session.CreateQuery(queryString);
		}

		protected ISQLQuery CreateSqlQuery(string queryString)
		{
			return Session.CreateSQLQuery(queryString);
		}

		/// <summary>
		/// Binds named parameters in order; values are read only when names exist, must match their
		/// count, and a null name throws.
		/// </summary>
		protected ISQLQuery CreateSqlQuery(string sql, string[] parameters, object[] parameterValues)
		{
			if (sql == null)
			{
				throw new ArgumentException("sql");
			}

			ISQLQuery sqlQuery = CreateSqlQuery(sql);

			if (parameters != null && parameters.Length != 0)
			{
				if (parameterValues == null)
				{
					throw new ArgumentNullException("parameterValues");
				}

				if (parameters.Length != parameterValues.Length)
				{
					throw new ArgumentException("parameters.Length != parameterValues.Length", "parameters");
				}

				for (int i = 0; i < parameters.Length; i++)
				{
					if (parameters[i] == null)
					{
						throw new ArgumentNullException("parameters[" + i + "]");
					}

					sqlQuery.SetParameter(parameters[i], parameterValues[i]);
				}
			}

			return sqlQuery;
		}

		#endregion

		/// <summary>
		/// Null arguments throw, as does a T with no mapping in the factory. For entity User with
		/// identifier Id, the IN query is "from User where Id in (:identities)".
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public RepositoryBase(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor)
		{
			if (sessionFactory == null)
			{
				throw new ArgumentNullException("sessionFactory", "仓储层需要根据 ISessionFactory 获取Session，但未能获取 ISessionFactory 的实例。");
			}
			if (sessionAccessor == null)
			{
				throw new ArgumentNullException("sessionAccessor");
			}

			_sessionAccessor = sessionAccessor;

			this.sessionFactory = sessionFactory;
			ClassMetadata = sessionFactory.GetClassMetadata(persistentClass);
			if (ClassMetadata == null)
			{
				throw new HibernateException(StringUtility.Format("未能在 NHibernate SessionFactory 中找到类型 \"{0}\" 的信息，请确认您是否为此类配置了 Mapping。", persistentClass.FullName));
			}

			identifierPropertyName = ClassMetadata.IdentifierPropertyName;
			identifierType = ClassMetadata.IdentifierType;
			entityName = ClassMetadata.EntityName;

			queryAllString = StringUtility.Format("from {0}", entityName);
			allQuery = new DetachedQuery(queryAllString);
			allCountQuery = new DetachedQuery(StringUtility.Format("select count(*) from {0}", entityName));
			inIdentitiesQuery = new DetachedQuery(StringUtility.Format("from {0} where {1} in (:identities)", entityName, identifierPropertyName));
		}

		public Localization Localization
		{
			set { localization = value; }
			get { return localization; }
		}

		#region Get

		/// <summary>
		/// SingleOrDefault gives null on no match and throws when more than one row matches.
		/// </summary>
		public T Get(Expression<Func<T, bool>> predicate)
		{
			return Session.Query<T>().Where(predicate).SingleOrDefault();
		}

		public Task<T> GetAsync(Expression<Func<T, bool>> predicate)
		{
			return Session.Query<T>().Where(predicate).SingleOrDefaultAsync();
		}

		/// <summary>
		/// A null id returns null without querying; Session.Get gives null when no row has that id.
		/// </summary>
		public T Get(object id)
		{
			if (id == null)
			{
				return null;
			}
			return (T)Session.Get(persistentClass, id);
		}

		public Task<T> GetAsync(object id)
		{
			if (id == null)
			{
				return Task.FromResult<T>(null);
			}
			return Session.GetAsync<T>(id);
		}

		#endregion

		#region flush
		/// <summary>Flush the session.</summary>
		public Task FlushAsync()
		{
			return Session.FlushAsync();
		}
		#endregion

		#region Load

		/// <summary>
		/// Session.Load may return a proxy without reading the row, so a missing id surfaces only
		/// when the proxy is used.
		/// </summary>
		public T Load(object id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			return (T)Session.Load(PersistentClass, id);
		}

		public Task<T> LoadAsync(object id)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			return Session.LoadAsync<T>(id);
		}

		/// <summary>
		/// Fills the given instance with the row's state and returns it.
		/// </summary>
		public T Load(object id, T obj)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			Session.Load(obj, id);
			return obj;
		}

		public async Task<T> LoadAsync(object id, T obj)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			await Session.LoadAsync(obj, id);
			return obj;
		}

		#endregion

		public T Refresh(T obj)
		{
			Session.Refresh(obj, LockMode.None);
			return obj;
		}

		#region 自定义查询

		/// <summary>
		/// Binds the first positional parameter; UniqueResult throws on more than one row.
		/// </summary>
		protected internal T Get(string queryString, object parameterValue)
		{
			IQuery query = Session.CreateQuery(queryString);
			query.SetParameter(0, parameterValue);
			return query.UniqueResult<T>();
		}

		protected internal T Get(string queryString, object[] parameterValues)
		{
			IQuery query = Session.CreateQuery(queryString);
			if (parameterValues != null)
			{
				for (int i = 0; i < parameterValues.Length; i++)
				{
					query.SetParameter(i, parameterValues[i]);
				}
			}
			return query.UniqueResult<T>();
		}

		#endregion

		#region 增加

		/// <summary>
		/// Awaits each save in turn, so one session call runs at a time.
		/// </summary>
		public async Task SaveAsync(IEnumerable<T> collection)
		{
			ISession session = Session;
			foreach (T t in collection)
			{
				await session.SaveAsync(t);
			}
		}

		/// <summary>
		/// Returns the identifier the session assigns.
		/// </summary>
		public object Save(T obj)
		{
			return Session.Save(entityName, obj);
		}

		public Task<object> SaveAsync(T obj)
		{
			return Session.SaveAsync(entityName, obj);
		}

		public void Save(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				return;
			}
			ISession session = Session;
			foreach (T t in collection)
			{
				session.Save(entityName, t);
			}
		}

		#endregion

		#region Evict

		public void Evict(T obj)
		{
			Session.Evict(obj);
		}

		#endregion

		#region 更新

		public async Task UpdateAsync(IEnumerable<T> collection)
		{
			ISession session = Session;
			foreach (T t in collection)
			{
				await session.UpdateAsync(t);
			}
		}

		public void Update(T obj)
		{
			Session.Update(entityName, obj);
		}

		public Task UpdateAsync(T obj)
		{
			return Session.UpdateAsync(entityName, obj);
		}

		public void Update(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				return;
			}
			ISession session = Session;
			foreach (T t in collection)
			{
				session.Update(entityName, t);
			}
		}

		#endregion

		#region 保存或修改

		public void SaveOrUpdate(T obj)
		{
			Session.SaveOrUpdate(entityName, obj);
		}

		public Task SaveOrUpdateAsync(T obj)
		{
			return Session.SaveOrUpdateAsync(entityName, obj);
		}

		#endregion

		#region Delete

		public void Delete(T obj)
		{
			if (obj == null)
			{
				return;
			}
			Session.Delete(entityName, obj);
		}

		public Task DeleteAsync(T obj)
		{
			if (obj == null)
			{
				return Task.CompletedTask;
			}
			return Session.DeleteAsync(entityName, obj);
		}

		public void Delete(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				return;
			}
			ISession session = Session;
			foreach (T t in collection)
			{
				session.Delete(entityName, t);
			}
		}

		public async Task DeleteAsync(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				return;
			}
			ISession session = Session;
			foreach (T t in collection)
			{
				await session.DeleteAsync(entityName, t);
			}
		}

		/// <summary>
		/// Loads every match, then deletes each; returns the number of matches.
		/// </summary>
		public int Delete(Expression<Func<T, bool>> predicate)
		{
			IList<T> collection = List(predicate);

			if (collection == null || collection.Count == 0)
			{
				return 0;
			}
			if (collection.Count == 1)
			{
				Session.Delete(entityName, collection[0]);
				return 1;
			}
			ISession session = Session;
			for (int i = 0; i < collection.Count; i++)
			{
				session.Delete(entityName, collection[i]);
			}
			return collection.Count;
		}

		/// <summary>
		/// Session.Delete with HQL loads the matching entities, deletes them and returns how many;
		/// the id binds to ? with the identifier's IType.
		/// </summary>
		public int DeleteById(object id)
		{
			if (id == null)
			{
				return 0;
			}

			return Session.Delete("from " + entityName + " where " + identifierPropertyName + " = ? ", id, identifierType);
		}

		/// <summary>
		/// A string identifier takes the text as is; otherwise "42" becomes 42 for an int
		/// identifier, and unconvertible text throws ArgumentException.
		/// </summary>
		public int DeleteById(string idStr)
		{
			if (idStr == null)
			{
				throw new ArgumentNullException("idStr");
			}

			object id;
			if (identifierType.ReturnedClass == typeof(string))
			{
				id = idStr;
			}
			else if (!Utils.Convert.TryParse(identifierType.ReturnedClass, idStr, out id))
			{
				throw new ArgumentException("Can not convert idStr '" + idStr + "' to " + identifierType.ReturnedClass.FullName);
			}

			return Session.Delete("from " + entityName + " where " + identifierPropertyName + " = ? ", id, identifierType);
		}

		/// <summary>
		/// Enumerated once to count and again to delete, one query per id, summing the counts.
		/// </summary>
		public int DeleteById(IEnumerable identities)
		{
			if (identities == null)
			{
				return 0;
			}

			int count = identities.Cast<object>().Count();
			if (count == 0)
			{
				return 0;
			}

			ISession session = Session;
			string s = "from " + entityName + " where " + identifierPropertyName + " = ? ";

			if (count == 1)
			{
				return session.Delete(s, identities.First(), identifierType);
			}

			int total = 0;
			foreach (var id in identities)
			{
				total += session.Delete(s, id, identifierType);
			}

			return total;
		}

		/// <summary>
		/// Copies the values of the mapped properties the metadata reports from source onto target.
		/// </summary>
		public void Copy(T source, T target)
		{
			var values = ClassMetadata.GetPropertyValues(source);
			ClassMetadata.SetPropertyValues(target, values);
		}

		#endregion

		#region Merge

		/// <summary>
		/// Returns the session's persistent instance; the argument itself is not attached.
		/// </summary>
		public T Merge(T entity)
		{
			return Session.Merge<T>(entityName, entity);
		}
		#endregion

		#region Id/GetIdentifier/SetIdentifier

		public object GetIdentifier(T obj)
		{
			return Session.GetIdentifier(obj);
		}

		public void SetIdentifier(T obj, object id)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			Session.GetSessionImplementation().GetEntityPersister(entityName, obj).SetIdentifier(obj, id);
		}

		#endregion

		#region Flush

		public void Flush()
		{
			Session.Flush();
		}
		#endregion

		#region Count

		/// <summary>
		/// The HQL count comes back as a long and is narrowed to int.
		/// </summary>
		public virtual int Count()
		{
			return (int)allCountQuery.GetExecutableQuery(Session).UniqueResult<long>();
		}

		protected internal int Count(Expression<Func<T, bool>> predicate)
		{
			return Session.Query<T>().Where(predicate).Count();
		}

		#endregion

		#region List

		public IList<T> List(Expression<Func<T, bool>> predicate)
		{
			return Session.Query<T>().Where(predicate).ToList();
		}

		public Task<List<T>> ListAsync(Expression<Func<T, bool>> predicate)
		{
			return Session.Query<T>().Where(predicate).ToListAsync();
		}

		protected internal virtual IList<T> List(string queryString)
		{
			return Session.CreateQuery(queryString).List<T>();
		}

		/// <summary>
		/// Null or empty input returns null rather than a list, so an empty IN list is never sent.
		/// </summary>
		public IList<T> List(IEnumerable identities)
		{
			if (identities == null || identities.Cast<object>().Count() == 0)
			{
				return null;
			}
			return inIdentitiesQuery.GetExecutableQuery(Session).SetParameterList("identities", identities).List<T>();
		}

		public virtual IList<T> List()
		{
			return allQuery.GetExecutableQuery(Session).List<T>();
		}

		#endregion

		#region Exist
		public bool Exists(Expression<Func<T, bool>> predicate)
		{
			return Count(predicate) > 0;
		}

		/// <summary>
		/// Loads the entity itself to test for it.
		/// </summary>
		public bool Exists(object id)
		{
			return Get(id) != null;
		}
		#endregion

		int IRepository<T>.Delete(Expression<Func<T, bool>> predicate)
		{
			return Delete(predicate);
		}

		#region 分页查询

		protected internal IList<T> List(string queryString, int firstResult, int maxResults)
		{
			IQuery query = Session.CreateQuery(queryString);
			NHibernateQueryExtensions.Limit(query, firstResult, maxResults);
			return query.List<T>();
		}

		public virtual IList<T> List(int firstResult, int maxResults)
		{
			IQuery query = Session.CreateQuery(queryAllString);
			NHibernateQueryExtensions.Limit(query, firstResult, maxResults);
			return query.List<T>();
		}

		#endregion
	}
}
