using System;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示从 String 到 String 的处理管道，用于限制目标 String 的长度。
    /// </summary>
    public class StringMaxLengthPipeline : IPipeline<String, String>
    {
        private int maxLength;

        /// <summary>
        /// 目标 String 最大长度，长度大于此值的部分将被截掉。默认值为 <c>0</c> 表示不限制长度。
        /// </summary>
        public int MaxLength
        {
            get { return this.maxLength; }
            set { this.maxLength = value; }
        }

        /// <summary>
        /// 处理管道处理目标数据，如果需要处理，处理结果将通过 return 返回。
        /// </summary>
        /// <param name="arg">管道的处理目标。</param>
        /// <returns>管道处理目标的结果。</returns>
        public String Process(String arg)
        {
            // Zero means no limit, and this check comes before the null check, so a null input is
            // returned unchanged either way.
            if (this.maxLength == 0) return arg;
            if (arg == null) return null;

            // How the ellipsis counts against maxLength depends on WithEllipsis. Negative values
            // are not rejected here.
            return arg.WithEllipsis(this.maxLength);
        }
    }
}
