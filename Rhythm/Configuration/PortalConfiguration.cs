using System;
using System.ComponentModel.DataAnnotations;
using Rhythm.Configuration;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 网站配置.
    /// </summary>
    public class PortalConfiguration : IFormattable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PortalConfiguration"/> class.
        /// </summary>
        public PortalConfiguration()
        {
            // Defaults to 20. ContentKeepNewIconTime has no initializer, so it defaults to 0.
            this.PageSize = 20;
        }

        /// <summary>
        /// 获取或设置内容列表每页显示文档的数量.
        /// </summary>
        /// <value>内容列表每页显示的数量.</value>
        [Display(Name = "列表条数")]
        public int PageSize
        {
            get; set;
        }

        /// <summary>
        /// 获取或设置站点标题.
        /// </summary>
        /// <value>站点标题.</value>
        [Display(Name = "站点标题")]
        public string SiteTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置文章前台显示的含有标题的“NEW”图标，标识新文章的起止时间.
        /// </summary>
        [Display(Name = "“NEW” 图标天数", Description = "新文章几天内标题上显示一个 “NEW” 图标。(“1”为显示当天，“-1”为永不显示。)")]
        public int ContentKeepNewIconTime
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
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Returns an empty string for every format, including null.
            return "";
        }
    }
}
