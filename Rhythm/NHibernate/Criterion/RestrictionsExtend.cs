using System.Collections.Concurrent;
using System.Collections.Generic;
using Rhythm.Data.Linq;

namespace NHibernate.Criterion
{
    /// <summary>
    /// Registered custom restrictions: a RestrictionType value above 1000 is parsed by the parser
    /// registered for it.
    /// </summary>
    public static class RestrictionsExtend
    {
        public static readonly IDictionary<RestrictionType, ICustomRestrictionParser> Parsers = new ConcurrentDictionary<RestrictionType, ICustomRestrictionParser>();
    }
}
