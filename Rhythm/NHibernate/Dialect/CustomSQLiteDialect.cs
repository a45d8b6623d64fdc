/*
 * Extends the SQLite dialect so columns of the custom DbType value 1000 are created as
 * HIERARCHYID.
 */
using System.Data;

using NHibernate.Util;

namespace NHibernate.Dialect
{
    public sealed class CustomSQLiteDialect : SQLiteDialect
    {
        private const DbType HierarchyIdDbType = (DbType)1000;

        public CustomSQLiteDialect()
        {
            RegisterColumnType(HierarchyIdDbType, "HIERARCHYID");
        }
    }
}
