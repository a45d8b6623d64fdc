/*
 * Maps setting rows to a table eagerly loaded, with the type name as primary key so each settings
 * type has one row, and the JSON stored as a large text column.
 */
using Rhythm.Data;
using System.Linq.Expressions;

namespace Rhythm.Configuration
{
    public class SettingMap : ClassMapBase<SettingItem>
    {
        public SettingMap()
        {
            Not.LazyLoad();
            Table("bx_rhythm_settingitem");
            Id(m => m.SettingType);
            Map(m => m.ValueJson)
                .CustomType("StringClob");
        }

    }
}
