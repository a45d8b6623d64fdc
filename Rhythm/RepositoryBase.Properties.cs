/*
 * Exposes the session factory, accessor and mapped type, and resolves Session through the accessor
 * on every read.
 */
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Rhythm.Logging;
using System;
using System.Linq;
using ICriteria = NHibernate.ICriteria;

namespace Rhythm
{
	public partial class RepositoryBase<T> where T : class
	{
		#region INHibernateRepository

		ISessionFactory INHibernateRepository<T>.SessionFactory => sessionFactory;

		#endregion

		#region Property
		/// <summary>
		/// Throws InvalidOperationException when no accessor is set or it yields no session; loops
		/// elsewhere read it once into a local.
		/// </summary>
		public ISession Session
		{
			get
			{
				if (this._sessionAccessor == null)
				{
					throw new InvalidOperationException("[" + this.GetType().FullName + "] " + typeof(ISessionAccessor).FullName + " not set");
				}

				ISession session = _sessionAccessor?.Get()?.GetValue();
				if (session == null)
				{
					throw new InvalidOperationException("[" + this.GetType().FullName + "] Could not get value from " + typeof(ISessionAccessor).FullName);
				}
				return session;
			}
		}

		public ISessionAccessor SessionAccessor => _sessionAccessor;

		protected internal ISessionFactory SessionFactory => sessionFactory;

		public Type PersistentClass => persistentClass;
		#endregion
	}
}
