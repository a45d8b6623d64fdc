namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Search restrictions as parallel arrays: entry i of PropertyNames, Restrictions and
    /// ValueStrings make one restriction, and Junctions[i] ("AND"/"OR") joins it to the next.
    /// </summary>
    public class ExtentedCriteria
    {
        public string[] PropertyNames { get; set; }

        public RestrictionType[] Restrictions { get; set; }

        public string[] ValueStrings { get; set; }

        public string[] Junctions { get; set; }

        /// <summary>
        /// "Property" or "Property desc".
        /// </summary>
        public string Order { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }
    }
}
