using System;
using System.ComponentModel.DataAnnotations;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 表示配置参数服务.
    /// </summary>
    public class SettingItem
    {
        /// <summary>
        /// Gets or sets the setting key.
        /// </summary>
        public virtual string SettingType
        {
            // Holds the short assembly-qualified name of the configuration type. It is the primary
            // key in SettingMap.
            get; set;
        }

        /// <summary>
        /// Gets or sets the JSON.
        /// </summary>
        public virtual string ValueJson
        {
            // Null or empty JSON makes SettingManager return the type's default value.
            get; set;
        }

        /// <summary>
        /// Gets or sets the last updated date.
        /// </summary>
        public virtual DateTime LastUpdateDate
        {
            get; set;
        }
    }
}
