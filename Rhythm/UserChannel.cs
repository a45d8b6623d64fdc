namespace Rhythm
{
    /// <summary>
    /// 为将来用户来源追踪预留渠道字段
    /// </summary>
    public enum UserChannel
    {
        /// <summary>
        /// 0 is the default for a field that was never set.
        /// </summary>
        Unknown = 0,

        Weixin = 10
    }
}
