/*
 * Extension point that builds an NHibernate criterion from a property name, its reflected
 * PropertyInfo, a restriction type and a value.
 */
using System.Reflection;
using Rhythm.Data.Linq;

namespace NHibernate.Criterion
{
    /// <summary>
    /// 自定义查询条件解析接口
    /// </summary>
    public interface ICustomRestrictionParser
    {
        AbstractCriterion Parse(string propertyName, PropertyInfo property, RestrictionType restrictionType, object value);
    }
}
