/*
 * Builds NHibernate HQL queries from a QueryInfo's query-string pieces and binds the parameters of
 * its HqlWhereCollection, and converts criterion, paging and ordering definitions into the forms
 * those queries use. Each Create*Query method puts a different select (count, sum, avg, a
 * constant, or none) in front of the same From and Where text, logs it through Output, and then
 * binds parameters by position through SetParams. Parse and ParseCriteria turn raw CriterionDef
 * entries into typed ParsedCriterion values and a capped Pagination. AddCriterions and
 * AddCriterionsNoGoup then append those criteria to an HqlWhereCollection, whose parameter list
 * has to stay in the same order as the placeholders in its where text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;



using static Rhythm.Utils;

namespace Rhythm.Data.Linq {

    public static class UT {

        /// <summary>
        /// 创建计算数量的查询
        /// </summary>
        public static global::NHibernate.IQuery CreateCountQuery(QueryInfo qbr, global::NHibernate.ISession session) {

            var q = qbr.QueryString;
            var wc = qbr.Wc;

            // Unlike the sum and average queries, no OrderBy is appended here, and the query is
            // limited to a single result row.
            var hql = "select count(*) " + q.From + q.Where;
            Output(qbr, hql);
            var dataQuery = session.CreateQuery(hql);
            dataQuery.SetFirstResult(0).SetMaxResults(1);
            // Parameters are bound by index, so wc.Parameters has to follow the placeholder order
            // of q.Where.
            SetParams(wc, dataQuery);
            return dataQuery;
        }


        /// <summary>
        /// 创建计算总数的查询
        /// </summary>
        public static global::NHibernate.IQuery CreateSumQuery(QueryInfo qbr, global::NHibernate.ISession session, string expr) {

            var q = qbr.QueryString;
            var wc = qbr.Wc;

            // OrderBy is appended after Where. When q.OrderBy is null, the concatenation leaves
            // only a trailing space.
            var hql = "select sum(" + expr + ") " + q.From + q.Where + " " + q.OrderBy;

            Output(qbr, hql);

            var dataQuery = session.CreateQuery(hql);
            SetParams(wc, dataQuery);
            return dataQuery;
        }

        /// <summary>
        /// 创建计算平均值的查询
        /// </summary>
        public static global::NHibernate.IQuery CreateAverageQuery(QueryInfo qbr, global::NHibernate.ISession session, string expr) {
            var q = qbr.QueryString;
            var wc = qbr.Wc;

            var hql = "select avg(" + expr + ") " + q.From + q.Where + " " + q.OrderBy;

            Output(qbr, hql);

            var dataQuery = session.CreateQuery(hql);
            SetParams(wc, dataQuery);
            return dataQuery;
        }

        /// <summary>
        /// 判断条件是否存在
        /// </summary>
        public static global::NHibernate.IQuery CreateExistsQuery(QueryInfo qbr, global::NHibernate.ISession session) {
            var q = qbr.QueryString;
            var wc = qbr.Wc;

            // HQL has no "top": one constant row, at most, tells whether any row matches.
            var hql = "select 1 " + q.From + q.Where;

            Output(qbr, hql);

            var dataQuery = session.CreateQuery(hql);
            // At most one row is fetched, so a non-empty result means at least one row matches.
            dataQuery.SetMaxResults(1);
            SetParams(wc, dataQuery);
            return dataQuery;
        }

        /// <summary>
        /// 创建数据查询
        /// </summary>
        /// <returns>The data query.</returns>
        /// <param name="qbr">Qbr.</param>
        /// <param name="session">Session.</param>
        public static global::NHibernate.IQuery CreateDataQuery(QueryInfo qbr, global::NHibernate.ISession session) {
            var q = qbr.QueryString;
            var wc = qbr.Wc;

            string hql;
            // With no select clause, the HQL returns the entities named in the From clause.
            hql = q.From + q.Where + " " + q.OrderBy;

            Output(qbr, hql);

            var dataQuery = session.CreateQuery(hql);
            SetParams(wc, dataQuery);
            // Paging is applied only to the data query, never to the aggregate or exists queries.
            SetPagination(qbr.Pagination, dataQuery);
            return dataQuery;
        }

        /// <summary>
        /// Writes the HQL and one entry per parameter to Trace. A parameter whose ToString throws
        /// is logged with its error message instead of stopping query creation.
        /// </summary>
        static void Output(QueryInfo qbr, string queryString) {

            var ps = qbr.Parameters;
            var beat = new string[ps.Count];
            for(var i = 0; i < ps.Count; i++) {

                // For example, index 2 holding the value 5 gives "\r\n[2]=5", and the entries are
                // then joined with commas.
                var p = "\r\n[" + i.ToStringInvariant() + "]=";

                try {
                    var value = ps[i];
                    beat[i] = p + (value == null ? "null" : value.ToString());
                }
                catch(Exception ex) {
                    beat[i] = "(Error to call parameter[" + i.ToString() + "].ToString() , " + ex.Message + ")";
                }
            }
            var values = string.Join(",", beat);
            Trace.WriteLine("[Rhythm] - DataQuery HQL:\r\n queryString: " + queryString + "\r\n parameters:" + values);
        }


        static void SetPagination(IPagination pagination, global::NHibernate.IQuery query) {
            if(pagination != null) {
                // A SkipCount of 0 is still applied, and only negative values leave the offset
                // unset. A TakeCount of 0 or less leaves the result size unlimited.
                if(pagination.SkipCount > -1) {
                    query.SetFirstResult(pagination.SkipCount);
                }
                if(pagination.TakeCount > 0) {
                    query.SetMaxResults(pagination.TakeCount);
                }
            }

        }


        /// <summary>
        /// 解析定义模型定义
        /// </summary>
        public static ParsedCriteria ParseCriteria(AdvancedCriteriaDef criteria, PaginationConfiguration2 cfg) {

            // When Criterions is null, searches stays null and is passed on unchanged instead of
            // being parsed.
            var searches = criteria.Criterions == null ? null : Parse(criteria.Criterions);

            return ParseAdvancedCriteriaDef(criteria, cfg, searches);
        }

        /// <summary>
        /// 解析条件定义
        /// </summary>
        public static ParsedCriteria ParseAdvancedCriteriaDef(AdvancedCriteriaDef criteria, PaginationConfiguration2 cfg, List<ParsedCriterion> searches) {

            var pagination = criteria.Pagination;

            // Without pagination there is no take count to work out, and the resulting
            // ParsedCriteria gets a null Pagination.
            var takeCount = pagination == null ? 0 : GetTakeCount(cfg, pagination);

            var p = pagination == null ? null : new Pagination(pagination.SkipCount, takeCount, 1000);
            return new ParsedCriteria() {
                Criterions = searches,
                Pagination = p,
                OrderBys = criteria.OrderBys
            };
        }

        /// <summary>
        /// Gets the count of the take.
        /// </summary>
        /// <param name="cfg">The CFG.</param>
        /// <param name="p">The p.</param>
        /// <returns>System.Int32.</returns>
        public static int GetTakeCount(PaginationConfiguration2 cfg, IPagination p) {
            // A requested size of 1 or more is capped at cfg.MaxPageSize, and a MaxPageSize of 0
            // means no cap. Otherwise the default is used: cfg.PageSize, or p.MaxTakeCount when
            // cfg is null. For example, TakeCount 50 with MaxPageSize 20 gives 20, and TakeCount 0
            // with PageSize 10 gives 10.
            int takeCount;
            if(p.TakeCount >= 1) {
                if(cfg == null || cfg.MaxPageSize == 0) {//不限最大
                    takeCount = p.TakeCount;
                }
                else {
                    takeCount = p.TakeCount <= cfg.MaxPageSize ? p.TakeCount : cfg.MaxPageSize;
                }
            }
            else {
                takeCount = cfg == null ? p.MaxTakeCount : cfg.PageSize;
            }
            return takeCount;
        }

        /// <summary>
        /// Orders to string.
        /// </summary>
        /// <param name="orders">The os.</param>
        /// <returns>System.String.</returns>
        public static string OrderToString(string[] orders) {
            // Null or empty input gives null rather than an empty string.
            if(orders == null || orders.Length == 0) {
                return null;
            }
            return string.Join(",", orders);
        }



        /// <summary>
        /// Converts the order by.
        /// </summary>
        /// <param name="os1">The os1.</param>
        /// <param name="os2">The os2.</param>
        public static string[] ConvertOrderBy(IList<OrderByDef> os1, IList<OrderByDef> os2) {
            // os1 is used whenever it has any entries, and os2 only as a fallback. For example, an
            // empty os1 with two entries in os2 converts the two os2 entries.
            var r = os1 != null && os1.Count > 0 ? os1 : os2;
            if(r == null || r.Count == 0) {
                return null;
            }
            return ConvertOrderBy(r);
        }

        /// <summary>
        /// Converts the order by.
        /// </summary>
        /// <param name="os">The os.</param>
        public static string[] ConvertOrderBy(IList<OrderByDef> os) {
            if(os == null || os.Count == 0) {
                return null;
            }
            var strs = new string[os.Count];
            for(var i = 0; i < os.Count; i++) {
                var e = os[i];
                // Any direction other than Desc is written as " asc", so every entry carries an
                // explicit direction.
                strs[i] = e.Key + (e.Direction == OrderDirection.Desc ? " desc" : " asc");
            }
            return strs;
        }

        /// <summary>
        /// 转换排序
        /// </summary>
        public static OrderByDef[] ConvertOrderBy(IList<OrderByExpression> os, Type modelType) {
            if(os == null || os.Count == 0) {
                return null;
            }
            var r = new OrderByDef[os.Count];
            for(var i = 0; i < os.Count; i++) {
                r[i] = new OrderByDef() {
                    // The key is the bare path: ConvertOrderBy(IList<OrderByDef>) adds the direction.
                    Key = Rhythm.Linq.ExpressionUtility.ContactModelPropertyVistHierarchyExpression(os[i].Expression.Body, modelType),
                    Direction = os[i].Direction
                };
            }
            return r;
        }

        /// <summary>
        /// 转换排序
        /// </summary>
        public static string ConvertOrder(Type modelType, OrderByExpression o) {
            // Unlike ConvertOrderBy(IList<OrderByDef>), ascending adds no suffix, because
            // concatenating null leaves just the property path.
            return Rhythm.Linq.ExpressionUtility.ContactModelPropertyVistHierarchyExpression(o.Expression.Body, modelType) + (o.Direction == OrderDirection.Desc ? " desc" : null);
        }






        /// <summary>
        /// 往查询集合里添加条件
        /// </summary>
        public static List<HqlWhere> AddCriterionsNoGoup(HqlWhereCollection wc, IList<ParsedCriterion> searches) {
            // Returns the HqlWhere objects it added, in order, and skips criteria whose Text is
            // empty. An empty input gives null rather than an empty list, and a null input throws.
            if(searches == null) {
                throw new ArgumentNullException("searches");
            }

            if(searches.Count == 0) {
                return null;
            }
            var r = new List<HqlWhere>(searches.Count);
            for(var i = 0; i < searches.Count; i++) {
                var s = searches[i];
                if(!string.IsNullOrEmpty(s.Text)) {
                    var w = s.Text;

                    // Each criterion contributes exactly one parameter, its Value, to the
                    // collection's parameter list.
                    var ps = new List<object>() { s.Value };
         
                    var hqlWhere = new HqlWhere(w, ps, s.JunctionType, null);
                    r.Add(hqlWhere);
                    // An unsupported junction throws after earlier criteria have already been
                    // appended, so wc can be left partly filled.
                    switch(s.JunctionType) {
                        case JunctionType.And:
                            wc.And(hqlWhere); 
                            break;
                        case JunctionType.Or:
                            wc.Or(hqlWhere);
                            break;
                        default:
                            throw new ArgumentException(string.Format("Unspported JunctionType '{0}'", s.JunctionType), string.Format("searches[{0}].JunctionType", i));
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// 往查询集合里添加条件
        /// </summary>
        public static void AddCriterions(HqlWhereCollection wc, IList<ParsedCriterion> searches) {
            if(searches == null) {
                throw new ArgumentNullException("searches");
            }
            if(searches.Count == 0) {
                return;
            }
            // Does the same as AddCriterionsNoGoup but returns nothing. It validates the junction
            // before creating the HqlWhere, so an invalid criterion is never added.
            for(var i = 0; i < searches.Count; i++) {
                var s = searches[i];
                if(!string.IsNullOrEmpty(s.Text)) {
                    HqlWhere w;

                    var list = new List<object>() { s.Value };
                
                    switch(s.JunctionType) {
                        case JunctionType.And:
                        case JunctionType.Or:
                            w = new HqlWhere(s.Text, list, s.JunctionType);
                            break;
                        default:
                            throw new ArgumentException(string.Format("Unspported JunctionType '{0}'", s.JunctionType), string.Format("searches[{0}].JunctionType", i));
                    }

                    // For the first item, the collection ignores the junction and uses its text as
                    // the whole clause. Each later item is joined as " And (…) " or " Or (…) ",
                    // using the enum name as the keyword.
                    wc.Add(w, s.JunctionType);
                }
            }
        }

        /// <summary>
        /// 从 预算表达式转 Where
        /// </summary>
        public static HqlWhere Translate(LambdaExpression filter, string prefix = "_this") {

            // Translate has to run before WhereClause and Patameters are read from the translator,
            // because those values are only available after it runs.
            var v = new ExpressionToHqlTranslator(prefix);
            v.Translate(filter);

            return new HqlWhere(v.WhereClause, v.Patameters);
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        public static void SetParams(HqlWhereCollection wc, global::NHibernate.IQuery dataQuery) {


            // List index i is bound to positional parameter i.
            var ps = wc.Parameters;
            for(var i = 0; i < ps.Count; i++) {
                dataQuery.SetParameter(i, ps[i]);
            }
        }






        /// <summary>
        /// 分析查询项
        /// </summary>
        public static List<ParsedCriterion> Parse(IList<CriterionDef> sv) {
            if(sv == null) {
                throw new ArgumentNullException("sv");
            }
            var r = new List<ParsedCriterion>(sv.Count);
            for(var i = 0; i < sv.Count; i++) {
                var e = sv[i];

                object value;
                // Entries with an empty ValueString, or whose value fails to parse as ValueType,
                // are dropped without error, so the result can be shorter than sv.
                if(!string.IsNullOrEmpty(e.ValueString) && Utils.Convert.TryParse(e.ValueType, e.ValueString, out value)) {

                    // String values are wrapped in the % wildcard on both sides. For example,
                    // "abc" becomes "%abc%", while other types keep their parsed value.
                    r.Add(new ParsedCriterion() {
                        Value = (e.ValueType == TypeTable<string>.Type) ? "%" + (string)value + "%" : value,
                        Text = e.Text,
                        Type = e.ValueType,
                        JunctionType = e.JunctionType
                    });
                }
            }
            return r;
        }

    }
}
