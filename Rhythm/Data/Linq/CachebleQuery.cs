namespace Rhythm.Data.Linq
{
    /// <summary>
    /// A built where collection (clause and parameters) held as a query that can be cached.
    /// </summary>
    public class CachebleQuery
    {
        private readonly HqlWhereCollection wc;

        public CachebleQuery(HqlWhereCollection wc)
        {
            this.wc = wc;
        }

        public static implicit operator CachebleQuery(HqlWhereCollection wc)
        {
            return wc == null ? null : new CachebleQuery(wc);
        }
    }
}
