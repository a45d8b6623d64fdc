/*
 * Lets callers pass an int id to Get by boxing it to object.
 */
using Rhythm.Data;
using Rhythm.Extensions;

namespace Rhythm
{
    public static class QueryExtensions
    {
        public static T Get<T>(this IXQueryProvider<T> query, int id) where T : class
        {
            return query.Get((object)id);
        }
    }
}
