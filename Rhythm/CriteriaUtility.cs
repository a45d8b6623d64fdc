using System;
using NHibernate;
using NHibernate.Criterion;

namespace Rhythm
{
    public static class CriteriaUtility
    {
        /// <summary>
        /// Adds one order per entry, each "Property" or "Property desc" (any case); anything but
        /// "desc" after the property means ascending. Null or blank entries are skipped.
        /// </summary>
        public static void AddOrder(this ICriteria criteria, string[] orders)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }
            if (orders == null)
            {
                return;
            }

            for (int i = 0; i < orders.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(orders[i]))
                {
                    continue;
                }
                string[] words = orders[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                bool desc = words.Length >= 2 && string.Equals(words[1], "desc", StringComparison.OrdinalIgnoreCase);
                criteria.AddOrder(desc ? Order.Desc(words[0]) : Order.Asc(words[0]));
            }
        }
    }
}
