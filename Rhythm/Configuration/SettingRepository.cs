using NHibernate;
using Rhythm.Data;

namespace Rhythm.Configuration
{
    /// <summary>
    /// 表示系统配置存储服务.
    /// </summary>
    public class SettingRepository : RepositoryBase<SettingItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref = "SettingRepository" /> class.
        /// </summary>
        /// <param name = "sessionFactory">会话工厂.</param>
        /// <param name = "sessionAccessor">会话访问器.</param>
        public SettingRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor)
            : base(sessionFactory, sessionAccessor)
        {
        }
    }
}
