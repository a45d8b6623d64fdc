/*
 * Untyped query contract over plain objects, so callers can count, check, fetch, list and page
 * entities without a compile-time entity type. IXQueryProvider<T> builds on it.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq.Expressions;
using Rhythm.Data.Linq;

namespace Rhythm.Data
{
    public interface IXQueryProvider
    {
        int Count();
        bool Exists(object id);
        object Get(object id);
        IList<object> List();
        IList<object> List(IEnumerable identities);
        IList<object> List(int firstResult, int maxResults);
        IPaginatedResult PageOf(int page, int pageSize);
        IPaginatedResult PageOf(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings, string[] junctions, string[] orders, int page, int pageSize);	
    }
}
