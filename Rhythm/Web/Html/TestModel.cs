using System;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个测试实体。
    /// </summary>
    public class TestModel
    {
        /// <summary>
        /// Log 惟一编号
        /// </summary>
        public Int32 SystemLogId { get; set; }

        /// <summary>
        /// 产生日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 线程惟一编号
        /// </summary>
        public Int32 ThreadId { get; set; }

        /// <summary>
        /// Log 级别
        /// </summary>
        public String Level { get; set; }

        /// <summary>
        /// 产生者
        /// </summary>
        public String Logger { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public String Exception { get; set; }

        /// <summary>
        /// 异常惟一编号
        /// </summary>
        public String ExceptionId { get; set; }
    }  
}
