using System.Linq.Expressions;
using NHibernate;
using NHibernate.Transform;



namespace Rhythm
{
    /// <summary>
    /// 查询扩展 
    /// </summary>
    internal static class NHibernateQueryExtensions
    {


        /// <summary>
        /// 限制返回相似于 where rownum(firstResult,maxResults)
        /// 设置FirstResult和MaxResults 功能
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <param name="firstResult">FirstResult</param>
        /// <param name="maxResults">maxResults</param>
        public static IQuery Limit(this global::NHibernate.IQuery query, int firstResult, int maxResults)
        {
            query.SetFirstResult(firstResult).SetMaxResults(maxResults);
            return query;
        }
        /// <summary>
        /// 分页检索方法
        /// </summary>
        /// <param name="query"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public static IQuery SetPage(this IQuery query, int page, int pageSize)
        {
            // Pages at or below 1 map to offset 0. Page 3 of size 10 skips 20 rows.
            query.SetFirstResult((page <= 1 ? 0 : page - 1) * pageSize);
            query.SetMaxResults(pageSize);

            return query;
        }
   
        public static ISQLQuery SetPage(this ISQLQuery query, int page, int pageSize)
        {
            query.SetFirstResult((page <= 1 ? 0 : page - 1) * pageSize);
            query.SetMaxResults(pageSize);

            return query;
        }
        

    }
}
