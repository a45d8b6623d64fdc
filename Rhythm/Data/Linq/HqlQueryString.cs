namespace Rhythm.Data.Linq
{
    /// <summary>
    /// The clauses of a built HQL query. From names the root entity with the alias "_this";
    /// Where is empty or starts with " where "; OrderBy is empty or starts with "order by ".
    /// </summary>
    public class HqlQueryString
    {
        public string From { get; set; }

        public string Where { get; set; }

        public string OrderBy { get; set; }
    }
}
