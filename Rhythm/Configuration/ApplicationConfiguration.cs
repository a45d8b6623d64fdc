/*
 * Holds the application id as a stored settings type; as a ConfigurationBase subclass it gets
 * LastUpdateDate stamping and the shared format strings.
 */
using Rhythm.Configuration;

namespace Rhythm.Configuration
{
    /// <summary>
    /// システム配置基盘 
    /// </summary>
    public class ApplicationConfiguration : ConfigurationBase<ApplicationConfiguration>
    {
        /// <summary>
        /// アプリケーションのIDを取得または設定する。
        /// </summary>
        public string ApplicationId
        {
            get;
            set;
        }
    }
}
