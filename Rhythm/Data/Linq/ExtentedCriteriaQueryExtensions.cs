/*
 * Pages an ExtentedCriteriaQuery after applying an ExtentedCriteria. Its property filters are
 * parsed, joined into one criterion and added with And, and its Order is applied. The requested
 * page is then fetched at the given page size.
 */
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Data.Linq
{
    public static class ExtentedCriteriaQueryExtensions
    {
        public static PaginatedResult<T> PageOf<T>(this ExtentedCriteriaQuery<T> query, ExtentedCriteria criteria, int pageSize)
     where T : class
        {
            if (criteria == null) //如果不指定查询参数调用该方法
            {
                //直接返回分页结果
                return query.PageOf(0, pageSize);
            }
            else //指定指定查询参数调用该方法
            {
                // Filters need at least one property name; a criteria that has only an Order still
                // sorts the query.
                if (criteria.PropertyNames != null && criteria.PropertyNames.Length > 0)
                {
                    //生成动态查询条件
                    NHibernate.Criterion.AbstractCriterion[] criterions =
                        RepositoryBase<T>.ParseCriterion(criteria.PropertyNames, criteria.Restrictions, criteria.ValueStrings);

                    if (criterions != null && criterions.Length > 0)
                    {
                        //连缀多个动态查询条件
                        NHibernate.Criterion.AbstractCriterion criterion =
                            RepositoryBase<T>.ContactJunctions(criterions, criteria.Junctions);

                        if (criterion != null)
                            query.And(criterion);
                    }
                }
                //如果定义了排序顺序设置，则为它创建排序
                if (criteria.Order != null && criteria.Order.Length > 0)
                    query.OrderBy(criteria.Order);

                // criteria.Page picks the page here, while a null criteria always fetches page 0.
                return query.PageOf(criteria.Page, pageSize);
            }
        }
    }
}
