/*
 * Base class for settings types stored as JSON by SettingManager. It carries the last update time,
 * which SettingManager.Update sets through IConfiguration before it serializes, and answers a
 * small fixed set of format strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 通用配置.
    /// </summary>
    /// <typeparam name="TConfiguration">配置类型.</typeparam>
    public class ConfigurationBase<TConfiguration> : IFormattable, IConfiguration
        where TConfiguration : class, IFormattable
    {
        /// <summary>
        /// 获取或设置上次修改时间.
        /// </summary>
        [Display(Name = "最后更新时间")]
        public DateTime LastUpdateDate
        {
            get;
            set;
        }

        /// <summary>
        /// String directive.
        /// </summary>
        /// <param name="format">格式化方案.</param>
        /// <param name="formatProvider">格式化提供器.</param>
        /// <returns>格式化后字符串.</returns>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            // A null format, as from string.Format("{0}", cfg), falls back to object.ToString,
            // which gives the type name.
            if (format == null)
            {
                return base.ToString();
            }

            // Both named formats give the same fixed label, so subclasses show one generic title
            // unless they override this method.
            if (format == "DisplayName" || format == "EventTitle")
            {
                return "系统配置";
            }

            // Any other format throws, including standard ones such as "G".
            throw new FormatException(string.Format("The {0} format string is not supported.", format));
        }
    }
}
