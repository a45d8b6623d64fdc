using System.Collections.Generic;

namespace Rhythm.Data
{
    /// <summary>
    /// The databases of the application by name; "master" is the default one.
    /// </summary>
    public class MultiDatabaseManager
    {
        public Dictionary<string, DatabaseInstance> Databases { get; set; }
    }
}
