using System.ComponentModel.DataAnnotations;

namespace Rhythm.Membership
{
    /// <summary>
    /// 通用配置.
    /// </summary>
    public class MembershipConfiguration : Configuration.ConfigurationBase<MembershipConfiguration>
    {
        /// <summary>
        /// Gets or sets a value indicating whether [retrieve password enabled].
        /// </summary>
        public bool RetrievePasswordEnabled { get; set; }

        /// <summary>
        /// Gets or sets the custom sign in providers.
        /// </summary>
        public string[] CustomSignInProviders { get; set; }

    }
}
