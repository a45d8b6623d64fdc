using System.Collections.Generic;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// A built query: its clauses, the where collection whose parameters fill the '?' of Where in
    /// order, and the page to read.
    /// </summary>
    public class QueryInfo
    {
        public HqlQueryString QueryString { get; set; }

        public HqlWhereCollection Wc { get; set; }

        public IPagination Pagination { get; set; }

        /// <summary>
        /// The parameters of Wc.
        /// </summary>
        public IList<object> Parameters { get; set; }
    }
}
