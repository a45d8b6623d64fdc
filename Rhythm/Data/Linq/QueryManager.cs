using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// 实体查询仓储管理器
    /// </summary>
    public class QueryManager
    {
        /// <summary>
        /// Exactly one of these two fields is set, depending on which constructor ran.
        /// </summary>
        RepositoryContextManager mgr;
        RepositoryManager _repositoryManager;

        /// <summary>
        /// Shared instance; nothing here assigns it, so it stays null until some caller sets it.
        /// </summary>
        public static QueryManager Default { get; set; }
         

        /// <summary>
        /// 获取默认仓储管理器
        /// </summary>
        /// <param name="mgr"></param>
        public QueryManager(RepositoryContextManager mgr)
        {
            this.mgr = mgr;
        }

        /// <summary>
        /// 获取默认仓储管理器
        /// </summary>
        /// <param name="mgr"></param>
        public QueryManager(RepositoryManager mgr)
        {
            _repositoryManager = mgr;
        }

        /// <summary>
        /// Returns the same repository that GetRepos hands back, exposed only through its query
        /// contract.
        /// </summary>
        public IXQueryProvider<T> Of<T>() where T : class
        {
            return GetRepos<T>();
        }

        /// <summary>
        /// 根据主键获取实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public T Get<T>(object id)
            where T : class

        {
            return GetRepos<T>().Get(id);
        }

        /// <summary>
        /// 根据主键获取
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">键值</param>
        /// <returns></returns>
        public T Get<T>(int id) where T : class

        {
            // Calls the same repository lookup as Get(object); the int is boxed on the way.
            return GetRepos<T>().Get(id);
        }

        /// <summary>
        /// 在表中查询预测条件的实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate">查询条件</param>
        /// <returns></returns>
        public T Get<T>(Expression<Func<T, bool>> predicate)
            where T : class
        {
            return GetRepos<T>().Get(predicate);
        }

        /// <summary>
        /// 获取查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression">查询条件</param>
        /// <returns></returns>
        public IList<T> List<T>(Expression<Func<T, bool>> expression)
            where T : class
        {
            return GetRepos<T>().List(expression);
        }

        /// <summary>
        /// 获取指定编号的list列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="identities">范围单号</param>
        /// <returns></returns>
        public IList<T> List<T>(System.Collections.IEnumerable identities)
            where T : class
        {
            // Reads entities whose keys appear in identities; the call passes the sequence on
            // unchanged.
            return GetRepos<T>().List(identities);
        }

        /// <summary>
        /// 获取所有的List列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IList<T> List<T>() where T : class
        {
            return GetRepos<T>().List();
        }

        /// <summary>
        /// 获取集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="firstResult"></param>
        /// <param name="maxResults"></param>
        /// <returns></returns>
        public IList<T> List<T>(int firstResult, int maxResults) where T : class
        {
            // firstResult is a row offset, not a page number.
            return GetRepos<T>().List(firstResult, maxResults);
        }

        /// <summary>
        /// 获取查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public HqlDynamicQueryable<T> Where<T>() where T : class
        {
            // The Where overloads return unexecuted query objects from the repository factory; the
            // list and count methods run the query at once.
            return GetQueryProvider<T>().Factory.Query();
        }

        /// <summary>
        /// 获取查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria">查询条件</param>
        /// <returns></returns>
        public HqlDynamicQueryable<T> Where<T>(AdvancedCriteriaDef criteria) where T : class
        {
            return GetQueryProvider<T>().Factory.Query(criteria);
        }

        /// <summary>
        /// 通过hql查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hql"></param>
        /// <returns></returns>
        public HqlDynamicQueryable<T> Where<T>(HqlWhereCollection hql) where T : class
        {
            return GetQueryProvider<T>().Factory.Query(hql);
        }

        /// <summary>
        /// 通过hql，加参数查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="queryString">查询条件</param>
        /// <param name="parameters">参数</param>
        /// <returns></returns>
        public HqlDynamicQueryable<T> Where<T>(string queryString, params object[] parameters) where T : class
        {
            // Parameters are passed through in the order given, to match the placeholders in
            // queryString.
            return GetQueryProvider<T>().Factory.Query(queryString, parameters);
        }

        /// <summary>
        /// 获取查询集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression">查询条件</param>
        /// <returns></returns>
        public HqlDynamicQueryable<T> Where<T>(Expression<Func<T, bool>> expression) where T : class
        {
            return GetQueryProvider<T>().Factory.Query(expression);
        }

        /// <summary>
        /// 获取查询集合数量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate">查询条件</param>
        /// <returns></returns>
        public int Count<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return GetRepos<T>().Count(predicate);
        }

        /// <summary>
        /// 获取查询集合数量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public int Count<T>() where T : class

        {
            return GetRepos<T>().Count();
        }

        /// <summary>
        /// The context manager from the first constructor wins; otherwise the repository manager's
        /// current context is read on every call, so results follow whichever context is current at
        /// that moment.
        /// </summary>
        private IRepository<T> GetRepos<T>()
            where T : class
        {
            // If the object was built with a null manager, reading Current here throws a
            // NullReferenceException.
            return ((mgr ?? _repositoryManager.Current)).For<T>();
        }

        /// <summary>
        /// Returns the same For&lt;T&gt;() repository as GetRepos, used for its query factory.
        /// </summary>
        private IXQueryProvider<T> GetQueryProvider<T>()
            where T : class
        {
            return (mgr ?? _repositoryManager.Current).For<T>();
        }
    }
}
