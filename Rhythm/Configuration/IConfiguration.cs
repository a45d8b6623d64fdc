/*
 * Settings objects are formattable and record when they were last updated.
 */
using System;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 表示系统配置。系统配置必须是无状态的，可以被序列化的。
    /// </summary>
    public interface IConfiguration : IFormattable
    {
        DateTime LastUpdateDate { get; set; }
    }
}
