using NHibernate.Criterion;

namespace Rhythm
{
    /// <summary>
    /// Holds the restriction that the And/Or extensions of CriteriaBuilder fold conditions into.
    /// </summary>
    public abstract class CriterionBuilder<T> where T : class
    {
        /// <summary>
        /// Null until the first condition is added.
        /// </summary>
        internal AbstractCriterion aggregateCriterion;

        public AbstractCriterion AggregateCriterion
        {
            get { return aggregateCriterion; }
        }
    }
}
