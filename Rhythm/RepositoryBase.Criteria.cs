/*
 * Turns parallel arrays of property names, restriction types and value strings into NHibernate
 * criteria for T, and rewrites HQL strings into count queries for paging. CreateCriteria hands the
 * arrays to the array ParseCriterion, which resolves each name through GetProperty, converts the
 * text to the property's type and maps the RestrictionType to a Restrictions call. The resulting
 * items, with null where an entry produced nothing, are then joined by AddJunctions.
 * Comma-separated names inside one entry are ORed together by ContactJunctions.
 */
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;
using NHibernate.Util;
using Rhythm.Data.Linq;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Rhythm
{
	#region 自定义扩展
	public partial class RepositoryBase<T> where T : class
	{
		protected internal ICriteria CreateCriteria()
		{
			return Session.CreateCriteria(PersistentClass);
		}

		/// <summary>
		/// Uses the given criteria, or a new one on PersistentClass, and returns that same instance
		/// after setting its lock mode to None. Null or empty names return it unrestricted.
		/// </summary>
		protected internal ICriteria CreateCriteria(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings, string[] junctions, ICriteria criteria = null)
		{
			criteria = criteria ?? Session.CreateCriteria(PersistentClass);
			criteria.SetLockMode(LockMode.None);
			if (propertyNames == null || propertyNames.Length == 0)
			{
				return criteria;
			}
			// This is null when any of the three arrays is null, and then no restriction is added.
			var criterion = ParseCriterion(propertyNames, restrictions, valueStrings);
			if (criterion != null && criterion.Length != 0)
			{
				AddJunctions(criteria, criterion, junctions);
			}
			return criteria;
		}

		/// <summary>
		/// Adds pairs of neighbouring criterions, each as its own restriction, skipping null
		/// items (a non-null item left without a neighbour stands alone); junctions[i] joins item i
		/// to the next non-null one. Junctions beyond the array default to AND and end the loop. A null
		/// junction or an unknown word also means AND.
		/// </summary>
		protected internal static void AddJunctions(ICriteria criteria, AbstractCriterion[] criterions, string[] junctions)
		{
			int start = 0;
			// Skips leading nulls but stops at the last index, so start lands on the first
			// non-null item or on the last item; [null, null, a] gives start 2.
			while (criterions[start] == null && start < criterions.Length - 1)
			{
				start++;
			}
			// One candidate is left: it is added alone if not null, which also covers an array of
			// nulls only.
			if (criterions.Length - start == 1)
			{
				if (criterions[start] != null)
				{
					criteria.Add(criterions[start]);
				}
				return;
			}
			// The inner while moves i to just before the next non-null item, so the for's i++
			// makes that item the next left. Example: [a, null, b, c] with junctions ["OR", "x",
			// "AND"] adds (a OR b), then (b AND c); since ICriteria.Add ANDs its restrictions, b
			// and c must both hold, and "x" is never read.
			for (int i = start; i < criterions.Length - 1; i++)
			{
				int left = i;
				AbstractCriterion right = criterions[i + 1];
				while (right == null && i < criterions.Length - 2)
				{
					i++;
					right = criterions[i + 1];
				}
				if (right == null)
				{
					// Only null items are left: the first item stands alone, a later one is in its pair already.
					if (left == start)
					{
						criteria.Add(criterions[start]);
					}
					break;
				}
				if (left >= junctions.Length)
				{
					criteria.Add(Restrictions.And(criterions[left], right));
					break;
				}

				// Matching ignores case, and the invariant culture keeps the upper-casing
				// independent of the thread's culture.
				switch ((junctions[left] ?? "AND").ToUpper(InvariantCulture))
				{
					case "AND":
						criteria.Add(Restrictions.And(criterions[left], right));
						break;
					case "OR":
						criteria.Add(Restrictions.Or(criterions[left], right));
						break;
					default:
						criteria.Add(Restrictions.And(criterions[left], right));
						break;
				}
			}
		}

		/// <summary>
		/// Folds the items left to right into one criterion, or returns null when all are null; a
		/// one-item array returns that item as is. With junctions null every non-null item is ORed
		/// in. Otherwise junctions[i] joins item i to the running result, null or unknown words
		/// meaning AND, and the first item past the end of junctions is ORed in and ends the fold.
		/// Example: [a, b, c] with [null, "AND", "OR"] gives (a AND b) OR c.
		/// </summary>
		protected internal static AbstractCriterion ContactJunctions(AbstractCriterion[] criterions, string[] junctions)
		{
			if (criterions.Length == 1)
			{
				return criterions[0];
			}

			int start = 1;
			AbstractCriterion criteria = criterions[0];
			while (criteria == null && start < criterions.Length)
			{
				criteria = criterions[start];
				start++;
			}

			if (criteria == null)
			{
				return null;
			}

			if (junctions == null)
			{
				// ParseCriterion takes this path, so "Name,Code" with Like "ab" matches rows where
				// either property contains ab.
				for (int i = 1; i < criterions.Length; i++)
				{
					AbstractCriterion right = criterions[i];
					if (right != null)
					{
						criteria = Restrictions.Or(criteria, right);
					}
				}
			}
			else
			{
				for (int i = start; i < criterions.Length; i++)
				{
					AbstractCriterion right = criterions[i];
					if (right == null)
					{
						continue;
					}
					if (i >= junctions.Length)
					{
						criteria = Restrictions.Or(criteria, right);
						break;
					}

					switch ((junctions[i] ?? "AND").ToUpper(InvariantCulture))
					{
						case "AND":
							criteria = Restrictions.And(criteria, right);
							break;
						case "OR":
							criteria = Restrictions.Or(criteria, right);
							break;
						default:
							criteria = Restrictions.And(criteria, right);
							break;
					}
				}
			}
			return criteria;
		}

		/// <summary>
		/// Returns one slot per name, null where nothing was built. Only indices present in all
		/// three arrays are read, so with 3 names and 2 values the third slot stays null.
		/// </summary>
		protected internal static AbstractCriterion[] ParseCriterion(string[] propertyNames, RestrictionType[] restrictions, string[] valueStrings)
		{
			if (propertyNames == null)
            {
                return null;
            }
            if (restrictions == null)
            {
                return null;
            }
            if (valueStrings == null)
            {
                return null;
            }

            int count = propertyNames.Length;
            AbstractCriterion[] criterions = new AbstractCriterion[count];
            for (int i = 0; i < count && i < restrictions.Length && i < valueStrings.Length; i++)
            {
                string propertyName = propertyNames[i];
                if (propertyName == null || propertyName.Length == 0)
                {
                    continue;
                }

                string valueString = valueStrings[i];
                RestrictionType restrictionType = restrictions[i];

                // Commas list alternative properties sharing the restriction and value; unknown
                // ones leave a null slot that ContactJunctions skips.
                string[] levelPropertys = propertyName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (levelPropertys != null && levelPropertys.Length > 1)
                {
                    AbstractCriterion[] criteria = new AbstractCriterion[levelPropertys.Length];
                    for (int j = 0; j < levelPropertys.Length; j++)
                    {
                        string name = levelPropertys[j].Trim();
                        var property = GetProperty(name);
                        if (property == null)
                        {
                            continue;
                        }
                        // Only here do Like, LikeStart and LikeEnd become Eq for non-string
                        // properties; a single non-string property keeps Like on value.ToString().
                        if ((restrictionType == RestrictionType.Like || restrictionType == RestrictionType.LikeStart || restrictionType == RestrictionType.LikeEnd) && property.PropertyType != stringType)
                        {
                            criteria[j] = ParseCriterion(name, property, RestrictionType.Eq, valueString);
                        }
                        else
                        {
                            criteria[j] = ParseCriterion(name, property, restrictionType, valueString);
                        }
                    }

                    var c = ContactJunctions(criteria, null);
                    if (c != null)
                    {
                        criterions[i] = c;
                    }
                }
				else
				{
					var property = GetProperty(propertyName);

					if (property != null)
					{
						var c = ParseCriterion(propertyName, property, restrictionType, valueString);
						if (c != null)
						{
							criterions[i] = c;
						}
					}
				}
            }

            return criterions;
		}

		/// <summary>
		/// Returns null for a null or empty value before the restriction type is read, so IsNull
		/// and IsEmpty also need a non-empty value that converts. Text that doesn't convert also
		/// gives null; enums go through Enum.Parse, and Nullable&lt;U&gt; converts to U and wraps
		/// it.
		/// </summary>
		protected internal static AbstractCriterion ParseCriterion(string propertyName, PropertyInfo property, RestrictionType restrictionType, string valueString)
		{
			if (valueString == null || valueString.Length == 0) return null;
			#region 转换为属性类型的值
			object value = null;
			var valueType = property.PropertyType;
			if (valueType == stringType)
			{
				value = valueString;
			}
			else if (valueType.IsEnum)
			{
				try
				{
					value = Enum.Parse(valueType, valueString);
				}
				catch (Exception)
				{
					return null;
				}
			}
			else if (valueType.IsNullable())
			{
				if (!Utils.Convert.TryParse(valueType.GetGenericArguments()[0], valueString, out object val))
				{
					return null;
				}

				value = Activator.CreateInstance(valueType, val);
			}
			else
			{
				if (!Utils.Convert.TryParse(valueType, valueString, out value))
				{
					return null;
				}
			}
			#endregion

			return ParseCriterion(propertyName, property, restrictionType, value);
		}

		protected internal static AbstractCriterion ParseCriterion(string propertyName, PropertyInfo property, RestrictionType restrictionType, object value)
		{
			var valueType = property.PropertyType;

			switch (restrictionType)
			{
				case RestrictionType.Gt:
					return Restrictions.Gt(propertyName, value);
				case RestrictionType.Ge:
					return Restrictions.Ge(propertyName, value);
				case RestrictionType.Lt:
					return Restrictions.Lt(propertyName, value);
				case RestrictionType.Le:
					return Restrictions.Le(propertyName, value);
				case RestrictionType.Like:
					if (valueType == stringType)
					{
						return Restrictions.Like(propertyName, (string)value, MatchMode.Anywhere);
					}
					else
					{
						return Restrictions.Like(propertyName, value.ToString(), MatchMode.Anywhere);
					}
				case RestrictionType.LikeStart:
					if (valueType == stringType)
					{
						return Restrictions.Like(propertyName, (string)value, MatchMode.Start);
					}
					else
					{
						return Restrictions.Like(propertyName, value.ToString(), MatchMode.Start);
					}
				case RestrictionType.LikeEnd:
					if (valueType == stringType)
					{
						return Restrictions.Like(propertyName, (string)value, MatchMode.End);
					}
					else
					{
						return Restrictions.Like(propertyName, value.ToString(), MatchMode.End);
					}
				case RestrictionType.IsEmpty:
					return Restrictions.IsEmpty(propertyName);
				case RestrictionType.IsNotEmpty:
					return Restrictions.IsNotEmpty(propertyName);
				case RestrictionType.IsNull:
					return Restrictions.IsNull(propertyName);
				case RestrictionType.IsNotNull:
					return Restrictions.IsNotNull(propertyName);
				case RestrictionType.Not:
					{
						return Restrictions.Not(Restrictions.Eq(propertyName, value));
					}
				case RestrictionType.Eq:
					return Restrictions.Eq(propertyName, value);
				// Values above 1000 are custom types looked up in RestrictionsExtend.Parsers,
				// throwing InvalidOperationException when none is registered; other unlisted
				// values fall back to Eq.
				default:
					if ((int)restrictionType > 1000)
					{
						if (!RestrictionsExtend.Parsers.TryGetValue(restrictionType, out ICustomRestrictionParser parser))
						{
							throw new InvalidOperationException(StringUtility.Format("找不到“{0}”为“{1}”时所对应的“{2}”请确认你是否将“{1}”的“{2}”注册进“{3}”。", typeof(RestrictionType).FullName, restrictionType.ToStringInvariant(), typeof(ICustomRestrictionParser).FullName, typeof(RestrictionsExtend)));
						}
						return parser.Parse(propertyName, property, restrictionType, value);
					}
					else
					{
						return Restrictions.Eq(propertyName, value);
					}
			}
		}

		/// <summary>
		/// Splits at '_' or '.', looks up the first segment in Properties and each later one on the
		/// previous property's type. "Owner.Name" and "Owner_Name" both give Name of Owner's type;
		/// any missing segment gives null.
		/// </summary>
		private static PropertyInfo GetProperty(string propertyName)
		{
			string[] splits = propertyName.Split(propertyLevelSplitter, StringSplitOptions.RemoveEmptyEntries);
			if (splits == null || splits.Length <= 1)
			{
				return Properties.TryGetValue(propertyName, out PropertyInfo property) ? property : null;
			}
			else if (splits.Length >= 2)
			{
				string part1 = splits[0];
				string part2 = splits[1];

				if (!Properties.TryGetValue(part1, out PropertyInfo property)) { return null; }
				if (!(property.PropertyType.GetProperty(part2) is PropertyInfo propertyInfo1)) { return null; }
				if (splits.Length == 2)
				{
					return propertyInfo1;
				}

				PropertyInfo propertyInfo = propertyInfo1;
				for (int i = 2; i < splits.Length; i++)
				{
					string spiltPart = splits[i];
					if ((propertyInfo = propertyInfo.PropertyType.GetProperty(spiltPart)) == null)
						return null;
				}
				return propertyInfo;
			}
			else
			{
				return null;
			}
		}

		protected internal static void AddOrder(ICriteria criteria, string[] orders)
		{
			CriteriaUtility.AddOrder(criteria, orders);
		}

		/// <summary>
		/// Prefixes "select count(*) " and cuts at ORDER BY, so the query must start at its from
		/// clause: "from User u where u.Age &gt; 3 order by u.Name" becomes "select count(*) from
		/// User u where u.Age &gt; 3".
		/// </summary>
		private IQuery CreateCountQuery(string queryString)
		{
			int orderByIndx = FindOrderByIndex(queryString);

			if (orderByIndx != -1)
			{
				return Session.CreateQuery("select count(*) " + queryString.Substring(0, orderByIndx));
			}
			else
			{
				return Session.CreateQuery("select count(*) " + queryString);
			}
		}

		/// <summary>
		/// First seeks the last " ORDER BY " with single spaces, in any case; else the regex allows
		/// any whitespace, as in "from X\norder by Y", giving 7. Neither gives -1.
		/// </summary>
		private static int FindOrderByIndex(string queryString)
		{
			int orderByIndx = queryString.LastIndexOf(" ORDER BY ", StringComparison.OrdinalIgnoreCase);
			if (orderByIndx != -1)
			{
				return orderByIndx;
			}
			var match = orderByRegex.Match(queryString);
			if (match != null && match.Success)
			{
				return queryString.LastIndexOf(match.Value);
			}
			return -1;
		}

		private static readonly Regex orderByRegex = new Regex("ORDER\\s+BY", RegexOptions.IgnoreCase | RegexOptions.Compiled);
	}
	#endregion
}
