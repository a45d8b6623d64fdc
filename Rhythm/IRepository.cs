/*
 * Untyped repository contract built on IXQueryProvider that handles entities as plain objects. It
 * adds copying, deletes by entity, collection or identifier, evicting, loading, refreshing,
 * merging, identifier get and set, saving and updating. It also exposes the persistent class, the
 * NHibernate ISession and a session accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Rhythm.Linq;
using NHibernate;
using Rhythm.Data;

namespace Rhythm
{
    public interface IRepository : IXQueryProvider
    {
        void Copy(object source, object target);
        void Delete(System.Collections.IEnumerable collection);
        void Delete(object obj);
        int DeleteById(object id);
        int DeleteById(System.Collections.IEnumerable identities);
        void Evict(object obj);

        object Load(object id);
        object Load(object id, object obj);
        object Refresh(object obj);
        object Merge(object entity);

        object GetIdentifier(object obj);
        void SetIdentifier(object obj, object id);
        void Save(System.Collections.IEnumerable collection);
        object Save(object obj);
        void SaveOrUpdate(object obj);
        void Update(System.Collections.IEnumerable collection);
        void Update(object obj);


        Type PersistentClass { get; }

        ISession Session { get; }

        ISessionAccessor SessionAccessor { get; }
    }
}
