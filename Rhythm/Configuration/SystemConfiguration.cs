using Rhythm.Configuration;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 系统配置参数.
    /// </summary>
    public class SystemConfiguration : ConfigurationBase<SystemConfiguration>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfiguration"/> class.
        /// </summary>
        public SystemConfiguration()
        {
        }
    }
}
