/*
 * Holds, for each closed type T, one shared map from property name to PropertyInfo. The static
 * constructor fills it once from TypeTable<T>.Properties. The copy constructor fills a new
 * instance from another through CloneTo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rhythm;
using Rhythm.Reflection;

namespace Rhythm
{
    /// <summary>
    /// 动态属性集合
    /// </summary>
    [Serializable]
    public class DynamicPropertyDictionary<T>
    {
        public DynamicPropertyDictionary()
        {

        }
        static DynamicPropertyDictionary()
        {
            var properties = TypeTable<T>.Properties;
            Properties = new Dictionary<string, PropertyInfo>(properties.Length);
            foreach (PropertyInfo property in properties)
            {
                // Indexer assignment means a repeated name keeps the last PropertyInfo instead of
                // throwing as Add would.
                Properties[property.Name] = property;
            }
        }

        public static readonly Dictionary<string, PropertyInfo> Properties;

        /// <summary>
        /// 拷贝构造
        /// </summary>
        /// <param name="attributes"></param>
        public DynamicPropertyDictionary(DynamicPropertyDictionary<T> attributes)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException(nameof(attributes));
            }

            attributes.CloneTo(this);
        }
    }
}
