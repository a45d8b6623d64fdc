using System.Collections.Generic;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Search conditions, page and sort order of a query, as bound from a request.
    /// </summary>
    public class AdvancedCriteriaDef
    {
        public IList<CriterionDef> Criterions { get; set; }

        /// <summary>
        /// A class rather than IPagination, so that model binding can create it.
        /// </summary>
        public Pagination Pagination { get; set; }

        public List<OrderByDef> OrderBys { get; set; }
    }
}
