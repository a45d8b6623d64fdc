/*
 * Builds and runs NHibernate criteria queries for entity T. It adds the filter gathered by the
 * inherited CriterionBuilder<T> (AggregateCriterion) and a sort order to one root ICriteria. Sort
 * entries go into two lists, customOrders and defaultOrders, filled from property lambdas or from
 * text such as "Name desc". When a query runs, only one list is applied: the custom orders if
 * there are any, otherwise the defaults. PageOf, List, UniqueResult and FirstOrDefault each call
 * ApplyCriterion and then ApplyOrder on the same rootCriteria, so the filter and orders are added
 * to that shared object each time one of them is called. All the fluent methods change the builder
 * and return it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Impl;

namespace Rhythm
{
    /// <summary>
    /// CriteriaBuilder for NHibernate
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CriteriaBuilder<T> : CriterionBuilder<T> where T : class
    {
        /// <summary>
        /// Invariant culture used to convert the row count in PageOf and to format ToString, so
        /// results do not depend on the thread's culture.
        /// </summary>
        private static readonly System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Invariant culture used to upper-case the direction token in order strings, so "desc"
        /// matches "DESC" under any culture.
        /// </summary>
        private static readonly System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;


        /// <summary>
        /// ctor
        /// </summary>
        public CriteriaBuilder()
        {
            // Takes the criteria from the current session of the factory resolved from
            // IoC.Default, so a session must already be bound as current when the builder is
            // created; the builder's queries run on that session.
            rootCriteria = IoC.Default.Resolve<ISessionFactory>().GetCurrentSession().CreateCriteria<T>();
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="criteria"></param>
        public CriteriaBuilder(ICriteria criteria)
        {
            // The given criteria becomes the root that every later call changes; the caller keeps
            // a reference to the same object.
            this.rootCriteria = criteria;
        }

        /// <summary>
        /// 创建别名
        /// </summary>
        /// <param name="associationPath"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public CriteriaBuilder<T> CreateAlias(string associationPath, string alias)
        {
            // Registers the alias on the root criteria, so later criteria and order property names
            // can use "alias.Property" paths into the association.
            rootCriteria.CreateAlias(associationPath, alias);
            return this;
        }

        /// <summary>
        /// 设置Criteria的投影检索的条件
        /// </summary>
        /// <param name="projection"></param>
        /// <returns></returns>
        public CriteriaBuilder<T> SetProjection(IProjection projection)
        {
            // Wraps the single projection in an array and passes it on, the same way as the params
            // overload.
            rootCriteria.SetProjection(new[] { projection });
            return this;
        }

        /// <summary>
        /// 设置Criteria的投影检索的条件
        /// </summary>
        /// <param name="projections"></param>
        /// <returns></returns>
        public CriteriaBuilder<T> SetProjection(params IProjection[] projections)
        {
            rootCriteria.SetProjection(projections);
            return this;
        }


        /// <summary>
        /// 应该Order 查询
        /// </summary>
        protected void ApplyOrder()
        {
            // Uses the builder's own rootCriteria.
            this.ApplyOrder(this.rootCriteria);
        }

        /// <summary>
        /// 应该Order 查询
        /// </summary>
        protected void ApplyOrder(ICriteria criteria)
        {
            // Custom orders take priority; defaults are ignored whenever at least one custom order
            // exists. Example: OrderBy("Name") plus DefaultOrderBy("Id desc") sorts only by Name
            // ascending.
            if (this.customOrders != null && this.customOrders.Count > 0)
            {
                AddOrder(criteria, this.customOrders);
            }
            else if (this.defaultOrders != null && this.defaultOrders.Count > 0)
            {
                AddOrder(criteria, this.defaultOrders);
            }
        }

        /// <summary>
        /// Adds the orders in list order, so earlier entries are the primary sort keys and later
        /// ones break ties.
        /// </summary>
        private static void AddOrder(ICriteria criteria, List<OrderInfo> orders)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }
            if (orders == null)
            {
                throw new ArgumentNullException(nameof(orders));
            }

            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i].IsDesc)
                {
                    criteria.AddOrder(Order.Desc(orders[i].PropertyName));
                }
                else
                {
                    criteria.AddOrder(Order.Asc(orders[i].PropertyName));
                }
            }
        }

        /// <summary>
        /// Each entry has the form "Prop1,Prop2 [desc]". The comma-separated properties all share
        /// the direction given by the second space-separated token, and any further tokens are
        /// ignored. Example: "Name,Age desc" gives Name desc and Age desc. Spaces after a comma
        /// change the parse: "Name, Age desc" splits into "Name,", "Age", "desc", which gives only
        /// Name ascending.
        /// </summary>
        private static void ParseOrderString(string[] orders, List<OrderInfo> orderContanier)
        {
            if (orders == null)
                throw new ArgumentNullException(nameof(orders));

            for (int i = 0; i < orders.Length; i++)
            {
                // Null or empty entries are skipped.
                if (!string.IsNullOrEmpty(orders[i]))
                {
                    // RemoveEmptyEntries drops repeated spaces, so "Name   desc" still yields two
                    // tokens.
                    string[] strKeys = orders[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strKeys == null || strKeys.Length == 0)
                    {
                        // An entry made only of spaces yields no tokens and ends the loop, so the
                        // entries after it are not parsed.
                        break;
                    }

                    string[] properties = strKeys[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Any second token other than DESC in any letter case, including "asc" or a
                    // typo, means ascending.
                    bool desc = strKeys.Length >= 2 && "DESC" == strKeys[1].ToUpper(InvariantCulture);

                    for (int k = 0; k < properties.Length; k++)
                    {
                        orderContanier.Add(new OrderInfo() { PropertyName = properties[k], IsDesc = desc });
                    }
                }
            }
        }
        /// <summary>
        /// Single-string form of the same grammar; a string made only of spaces adds nothing.
        /// </summary>
        private static void ParseOrderString(string order, List<OrderInfo> orderContanier)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));


            string[] strKeys = order.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (strKeys == null || strKeys.Length == 0)
            {
                return;
            }

            string[] properties = strKeys[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Same direction rule as the array form: only a second token equal to DESC, ignoring
            // case, sorts descending.
            bool desc = strKeys.Length >= 2 && "DESC" == strKeys[1].ToUpper(InvariantCulture);

            for (int k = 0; k < properties.Length; k++)
            {
                orderContanier.Add(new OrderInfo() { PropertyName = properties[k], IsDesc = desc });
            }
        }

        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expression">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> DefaultOrderBy(Expression<Func<T, object>> expression)
        {
            // Called with one lambda, C# picks this overload instead of the params one; a null
            // expression is ignored.
            ParseOrderExpression(expression, this.defaultOrders);
            return this;
        }
        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expressions">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> DefaultOrderBy(params Expression<Func<T, object>>[] expressions)
        {
            // Every expression in the array is added as ascending, in array order.
            ParseOrderExpression(expressions, this.defaultOrders);
            return this;
        }




        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expression">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> DefaultOrderByDesc(Expression<Func<T, object>> expression)
        {
            // Adds the property as a descending default order.
            ParseOrderExpression(expression, this.defaultOrders, true);
            return this;
        }
        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expressions">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> DefaultOrderByDesc(params Expression<Func<T, object>>[] expressions)
        {
            // All expressions in the array share the descending direction.
            ParseOrderExpression(expressions, this.defaultOrders, true);
            return this;
        }




        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expression">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderBy(Expression<Func<T, object>> expression)
        {
            // Appends to customOrders, so calling OrderBy several times builds a multi-key sort in
            // call order.
            ParseOrderExpression(expression, this.customOrders);
            return this;
        }
        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expressions">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderBy(params Expression<Func<T, object>>[] expressions)
        {
            // Adds each expression as an ascending custom order, in array order.
            ParseOrderExpression(expressions, this.customOrders);
            return this;
        }

        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expression">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderByDesc(Expression<Func<T, object>> expression)
        {
            // Adds a descending custom order that takes priority over all default orders.
            ParseOrderExpression(expression, this.customOrders, true);
            return this;
        }
        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="expressions">属性Order </param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderByDesc(params Expression<Func<T, object>>[] expressions)
        {
            // All expressions get the descending direction.
            ParseOrderExpression(expressions, this.customOrders, true);
            return this;
        }

        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="orders">Ordber格式为"DisplayOrder desc",或者"DisplayOrder"</param>
        /// <returns></returns>
        public CriteriaBuilder<T> DefaultOrderBy(params string[] orders)
        {
            // A null or empty array leaves the defaults unchanged.
            if (orders == null || orders.Length == 0)
            {
                return this;
            }

            // Recreates the list if it was set to null, because ParseOrderString needs a list to
            // add to.
            if (defaultOrders == null)
            {
                defaultOrders = new List<OrderInfo>();
            }
            // Parses the strings into defaultOrders, which ApplyOrder uses only when no custom
            // order is present.
            ParseOrderString(orders, defaultOrders);

            return this;
        }



        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="order">Ordber格式为"DisplayOrder desc",或者"DisplayOrder"</param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderBy(string order)
        {
            // With one string argument, C# picks this overload over the params one; a null or
            // empty string is a no-op.
            if (order == null || order.Length == 0)
            {
                return this;
            }

            if (customOrders == null)
            {
                customOrders = new List<OrderInfo>();
            }
            // The string is parsed with the same "Prop1,Prop2 [desc]" grammar as the array
            // overload.
            ParseOrderString(order, customOrders);
            return this;
        }

        /// <summary>
        /// 生成SQL时，先检测customOrder，后检测defaultOrder，只会应用一套Order
        /// </summary>
        /// <param name="orders">Ordber格式为"DisplayOrder desc",或者"DisplayOrder"</param>
        /// <returns></returns>
        public CriteriaBuilder<T> OrderBy(params string[] orders)
        {
            // A null or empty array adds no custom orders.
            if (orders == null || orders.Length == 0)
            {
                return this;
            }

            if (customOrders == null)
            {
                customOrders = new List<OrderInfo>();
            }
            // Strings are parsed in array order, so earlier strings give the primary sort keys.
            ParseOrderString(orders, customOrders);
            return this;
        }


        /// <summary>
        /// ExpressionProcessor.FindPropertyExpression turns the lambda body, such as x =&gt;
        /// x.Name, into the property path text that Order.Asc/Desc expects.
        /// </summary>
        private static void ParseOrderExpression(Expression<Func<T, object>> expression, List<OrderInfo> orderContanier, bool isDesc = false)
        {
            if (expression == null)
                return;
            orderContanier.Add(new OrderInfo()
            {
                PropertyName = ExpressionProcessor.FindPropertyExpression(expression.Body),
                IsDesc = isDesc
            });
        }
        /// <summary>
        /// A one-element array is passed to the single-expression overload, which also skips a null
        /// element.
        /// </summary>
        private void ParseOrderExpression(Expression<Func<T, object>>[] expressions, List<OrderInfo> orderContanier, bool isDesc = false)
        {
            if (expressions == null)
                return;

            if (expressions.Length == 1)
            {
                ParseOrderExpression(expressions[0], orderContanier, isDesc);
                return;
            }

            for (int i = 0; i < expressions.Length; i++)
            {
                orderContanier.Add(new OrderInfo()
                {
                    PropertyName = ExpressionProcessor.FindPropertyExpression(expressions[i].Body),
                    IsDesc = isDesc
                });
            }
        }




        /// <summary>
        /// 获取指定页面的分页列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="pageSize">页面大小</param>
        /// <returns>分页列表</returns>
        public PaginatedResult<T> PageOf(int page, int pageSize)
        {
            // Pages below 1 are clamped to the first page, and the clamped value is what
            // PaginatedResult reports.
            if (page < 1)
            {
                page = 1;
            }

            // Zero-based row offset: page 3 with pageSize 20 gives begin 40.
            int begin = (page - 1) * pageSize;

            var criteria = ApplyCriterion();

            // The count query is cloned after the filter is added but before orders and paging, so
            // it counts every matching row without ORDER BY or a row limit.
            ICriteria criteriaCount = (ICriteria)criteria.Clone();
            criteriaCount.SetProjection(Projections.RowCount());

            ApplyOrder(criteria);

            criteria.SetFirstResult(begin).SetMaxResults(pageSize);

            // The count query runs at once; its scalar result is converted with the invariant
            // culture.
            int count = Convert.ToInt32(criteriaCount.UniqueResult(), CriteriaBuilder<T>.culture);
            var future = criteria.Future<T>();
            // When count is 0 the future is never enumerated, so the page query is not sent and
            // the result holds a null list; otherwise the future is enumerated into an IList.
            var list = count != 0 ? future as IList<T> ?? future.ToList() : null;
            return new PaginatedResult<T>(page, pageSize, count, list);
        }

        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        public IList<T> List()
        {

            // Applies the filter and orders, then runs the query and returns every matching row
            // without paging.
            var criteria = ApplyCriterion();
            ApplyOrder(criteria);
            return criteria.List<T>();
        }

        /// <summary>
        /// 唯一结果
        /// </summary>
        /// <returns></returns>
        public T UniqueResult()
        {

            // NHibernate's UniqueResult raises an exception when more than one row matches and
            // returns null when none match.
            var criteria = ApplyCriterion();
            ApplyOrder(criteria);
            return criteria.UniqueResult<T>();
        }

        /// <summary>
        /// Returns the Sql representation of the subcriteria.
        /// </summary>
        public override string ToString()
        {
            // Returns the text of the root criteria, formatted with the invariant culture.
            return string.Format(CriteriaBuilder<T>.culture, rootCriteria.ToString());
        }


        /// <summary>
        /// 获取第一条记录
        /// </summary>
        /// <returns></returns>
        public T FirstOrDefault()
        {
            
            var criteria = ApplyCriterion();
            // Limits the query to one row, so UniqueResult cannot fail on multiple matches; which
            // row is "first" depends on the order applied next.
            criteria.SetFirstResult(0).SetMaxResults(1);
            // Order is only set on the criteria here, so adding it after the row limit still
            // affects the SQL that is run.
            ApplyOrder(criteria);

            return criteria.UniqueResult<T>();
        }

        #region private fields

        /// <summary>
        /// OrderBy(lambda,lambda) or OrderByDesc(lambda,lambda)
        /// </summary>
        protected List<OrderInfo> customOrders = new List<OrderInfo>();

        /// <summary>
        /// entity config Interface 
        /// DefaultOrderBy(lambda,lambda) or DefaultOrderByDesc(lambda,lambda)
        /// </summary>
        protected List<OrderInfo> defaultOrders = new List<OrderInfo>();


        
        /// <summary>
        /// Shared by all query methods; each ApplyCriterion and ApplyOrder call adds to this same
        /// object instead of a copy.
        /// </summary>
        NHibernate.ICriteria rootCriteria;

        /// <summary>
        /// Order 信息
        /// </summary>
        protected struct OrderInfo
        {
            /// <summary>
            /// 属性名称
            /// </summary>
            public string PropertyName;
            /// <summary>
            /// true for DESC, false for ASC
            /// </summary>
            public bool IsDesc;
        }

        #endregion


        /// <summary>
        /// 创建Criteria
        /// </summary>
        /// <returns></returns>
        public ICriteria ApplyCriterion()
        {
            // AggregateCriterion comes from the base CriterionBuilder<T>; when it is null, no
            // restriction is added and every row of T matches.
            var criterion = this.AggregateCriterion;
            if (criterion != null)
            {
                rootCriteria.Add(criterion);
            }

            return rootCriteria;
        }



    }
}
