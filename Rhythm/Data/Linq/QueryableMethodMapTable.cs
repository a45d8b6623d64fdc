using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Maps each System.Linq.Queryable operator definition to the proxy method that handles it.
    /// The targets are declared on the non-generic proxy interfaces, so one map serves the
    /// QueryableProxy of every element type; DynamicQueryProvider fills the maps once.
    /// </summary>
    public static class QueryableMethodMapTable
    {
        public static Dictionary<MethodInfo, MethodInfo> CreateQueryMethodsMap { get; set; }

        public static Dictionary<MethodInfo, MethodInfo> ExecuteMethodsMap { get; set; }

        public static readonly MethodInfo[] AllSourceMethods = typeof(Queryable).GetMethods(BindingFlags.Public | BindingFlags.Static);

        public static readonly MethodInfo[] CreateQueryTargetMethods = typeof(IQueryableCreateQueryProxy).GetMethods();

        public static readonly MethodInfo[] ExecuteTargetMethods = typeof(IQueryableExecuteProxy).GetMethods();
    }
}
