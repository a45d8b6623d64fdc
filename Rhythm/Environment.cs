/*
 * Holds one static string-keyed dictionary that every caller shares through Items.
 */
using System.Collections.Generic;

namespace Rhythm
{
    public static class Environment
    {
        static readonly Dictionary<string, object> items = new Dictionary<string, object>();
        public static Dictionary<string, object> Items { get { return items; } }
    }
}
