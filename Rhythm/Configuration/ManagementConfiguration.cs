using System;
using System.ComponentModel.DataAnnotations;
using Rhythm.Configuration;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 通用配置.
    /// </summary>
    public class ManagementConfiguration : IFormattable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementConfiguration"/> class.
        /// </summary>
        public ManagementConfiguration()
        {
            // Defaults to 20. JSON without a PageSize keeps this value when deserialized.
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
        /// 获取或设置是否允许本机构审批.
        /// </summary>
        [Display(Name = "本级审批")]
        public bool ApprovalEnabled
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
            // Returns an empty string for every format, unlike ConfigurationBase, which throws on
            // unknown formats.
            return "";
        }
    }
}
