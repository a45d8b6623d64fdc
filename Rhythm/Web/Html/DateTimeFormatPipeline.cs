using System;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个 DateTime 到 String 的转换管道
    /// </summary>
    public class DateTimeFormatPipeline : IPipeline<DateTime, String>
    {
        private String format;

        /// <summary>
        /// 格式
        /// </summary>
        public String Format
        {
            get { return this.format; }
            set { this.format = value; }
        }

        /// <summary>
        /// 处理目标
        /// </summary>
        /// <param name="arg">要格式化的时间。</param>
        /// <returns>格式化后的字符串。</returns>
        public String Process(DateTime arg)
        {
            // A null format falls back to the current culture's long date pattern. An empty string
            // is passed on to ToString as it stands.
            if (this.format == null) return arg.ToLongDateString();
            return arg.ToString(this.format);
        }
    }
}
