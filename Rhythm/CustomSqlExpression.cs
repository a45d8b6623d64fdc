using NHibernate;
using NHibernate.Criterion;
using NHibernate.Engine;
using NHibernate.SqlCommand;

namespace Rhythm
{
    /// <summary>
    /// 自定义Sql表达式
    /// </summary>
    [System.Serializable]
    public class CustomSqlExpression : AbstractCriterion
    {
        /// <summary>
        /// Raw SQL text placed verbatim into the WHERE clause; it is not escaped or parameterised.
        /// </summary>
        private readonly string sql;

        /// <summary>
        /// Initialises an instance of <see cref="CustomSqlExpression" />.
        /// </summary>
        /// <param name="sql">The (native) SQL to execute.</param>
        public CustomSqlExpression(string sql)
        {
            this.sql = sql;
        }


        /// <summary>
        /// Gets the projections applied by this expression.
        /// </summary>
        public override IProjection[] GetProjections()
        {
            // A null result means this criterion supplies no projections.
            return null;
        }

        /// <summary>
        /// Gets the <see cref="T:NHibernate.SqlCommand.SqlString" /> representation of this expression.
        /// </summary>
        /// <param name="criteria">The <see cref="T:NHibernate.ICriteria" /> object for additional information associated
        /// with where this expression is to be applied.</param>
        /// <param name="criteriaQuery">The <see cref="T:NHibernate.Criterion.ICriteriaQuery" /> to be applied along with
        /// this criterion.</param>
        /// <returns>
        /// The SQL expression.
        /// </returns>
        /// <remarks>
        /// The expression returned is included in the where clause.
        /// </remarks>
        public override SqlString ToSqlString(ICriteria criteria, ICriteriaQuery criteriaQuery)
        {
            // The text is copied as is, so any column or alias names in it must match the SQL that
            // NHibernate generates.
            return new SqlStringBuilder().Add(sql).ToSqlString();
        }

        /// <summary>
        /// Gets the <see cref="T:NHibernate.Engine.TypedValue" /> representation of this expression.
        /// </summary>
        /// <param name="criteria">The <see cref="T:NHibernate.ICriteria" /> object for additional information associated
        /// with where this expression is to be applied.</param>
        /// <param name="criteriaQuery">The <see cref="T:NHibernate.Criterion.ICriteriaQuery" /> to be applied along with
        /// this criterion.</param>
        /// <returns>
        /// The <see cref="T:NHibernate.Engine.TypedValue" />s for any values in the SQL string.
        /// </returns>
        /// <remarks>
        /// The typed values are for use in the the <see cref="T:NHibernate.IQuery" />, NOT
        /// for the expression itself.
        /// </remarks>
        public override TypedValue[] GetTypedValues(ICriteria criteria, ICriteriaQuery criteriaQuery)
        {
            // An empty result means no parameter values are bound, so any values must be written
            // into the SQL text itself.
            return new TypedValue[0];
        }

        /// <summary>
        /// Gets a <see cref="T:System.String" /> representation of this expression.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> representation of this expression.
        /// </returns>
        public override string ToString()
        {
            // Returns the raw SQL, which is what criteria logging shows for this criterion.
            return sql;
        }


    }
}
