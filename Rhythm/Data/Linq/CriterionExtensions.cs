/*
 * Extension methods that turn an ExtentedCriteria into an NHibernate criterion and merge it into a
 * CriteriaBuilder or an ICriteria. Each path first parses property names, restrictions and value
 * strings into an array through RepositoryBase<T>.ParseCriterion. ContactJunctions then joins that
 * array into one criterion, which is combined with whatever the target already holds. The
 * ICriterion Or and And overloads are thin wrappers over Restrictions.Or and Restrictions.And.
 */
using System;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace Rhythm.Data.Linq
{
    public static class CriterionExtensions
    {

        /// <summary>
        /// Merges the parsed criterion into builder.aggregateCriterion with OR. The first criterion
        /// added becomes the aggregate itself. A builder already holding A that receives a
        /// criterion yielding B ends with Or(A, B). Any Order on the criterion is not applied here.
        /// </summary>
        public static CriteriaBuilder<T> Or<T>(this CriteriaBuilder<T> builder, ExtentedCriteria criterion) where T : class
        {
            // A null criterion, no property names, or nothing parsed leaves the builder as it is,
            // and the builder is still returned for chaining.
            if (criterion == null)
                return builder;
            if (criterion.PropertyNames != null && criterion.PropertyNames.Length > 0)
            {
                AbstractCriterion[] criterions =
                    RepositoryBase<T>.ParseCriterion(criterion.PropertyNames, criterion.Restrictions, criterion.ValueStrings);

                if (criterions != null && criterions.Length > 0)
                {
                    AbstractCriterion criterion1 =
                        RepositoryBase<T>.ContactJunctions(criterions, criterion.Junctions);

                    if (criterion1 != null)
                        builder.aggregateCriterion =
                            builder.aggregateCriterion == null ?
                             criterion1 :
                             Restrictions.Or(builder.aggregateCriterion, criterion1);
                }
            }
            return builder;
        }

        public static AbstractCriterion Or(this ICriterion left, ICriterion right)
        {
            return Restrictions.Or(left, right);
        }

        public static AbstractCriterion And(this ICriterion left, ICriterion right)
        {
            return Restrictions.And(left, right);
        }

        /// <summary>
        /// Adds the joined criterion to the ICriteria as one more restriction and returns the same
        /// ICriteria. The criterion's Order is not applied by this overload.
        /// </summary>
        public static ICriteria Add<T>(this ICriteria criteria, ExtentedCriteria criterion) where T : class
        {
            if (criterion != null)
            {
                AbstractCriterion[] criterions = RepositoryBase<T>.ParseCriterion(criterion.PropertyNames, criterion.Restrictions, criterion.ValueStrings);
                if (criterions != null && criterions.Length > 0)
                {
                    AbstractCriterion criterion1 = RepositoryBase<T>.ContactJunctions(criterions, criterion.Junctions);
                    if (criterion1 != null)
                        criteria.Add(criterion1);
                }
            }
            return criteria;
        }

        /// <summary>
        /// Merges the same way as the Or overload but with AND, so a builder holding A ends with
        /// And(A, B).
        /// </summary>
        public static CriteriaBuilder<T> And<T>(this CriteriaBuilder<T> builder, ExtentedCriteria criterion) where T : class
        {
            if (criterion == null)
                return builder;
            else
            {
                if (criterion.PropertyNames != null && criterion.PropertyNames.Length > 0)
                {
                    AbstractCriterion[] criterions =
                        RepositoryBase<T>.ParseCriterion(criterion.PropertyNames, criterion.Restrictions, criterion.ValueStrings);

                    if (criterions != null && criterions.Length > 0)
                    {
                        AbstractCriterion criterion1 =
                            RepositoryBase<T>.ContactJunctions(criterions, criterion.Junctions);

                        if (criterion1 != null)
                            builder.aggregateCriterion =
                                builder.aggregateCriterion == null ?
                                 criterion1 :
                                 Restrictions.And(builder.aggregateCriterion, criterion1);
                    }
                }

                // Ordering is applied even when no filter was parsed, so an ExtentedCriteria that
                // carries only an Order still sorts the builder.
                if (!String.IsNullOrEmpty(criterion.Order))
                    builder.OrderBy(criterion.Order);
            }
            return builder;
        }
    }
}
