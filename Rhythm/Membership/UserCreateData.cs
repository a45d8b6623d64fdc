/*
 * Input model for creating a user, checked through DataAnnotations attributes. Username, Name,
 * both password forms and the confirmation are required; RoleIds has no rule. The Compare
 * attribute ties the confirmation to PasswordClearText by property name.
 */
namespace Rhythm.Membership
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 表示用于创建新用户所需的数据.
    /// </summary>
    public class UserCreateData
    {
        /// <summary>
        /// 获取或设置登录用户名.
        /// </summary>
        /// <value>登录用户名.</value>
        [Display(Name = "用户名")]
        [Required(ErrorMessage = "用户名是必须的")]
        public virtual string Username
        {
            // Required rejects null, empty and whitespace-only strings by default, so "  " fails
            // as a username.
            get;
            set;
        }

        /// <summary>
        /// 获取或设置全名.
        /// </summary>
        /// <value>全名.</value>
        [Display(Name = "姓名")]
        [Required(ErrorMessage = "姓名是必须的")]
        public virtual string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置MD5加密过的密码.
        /// </summary>
        /// <value>MD5加密过的密码.</value>
        [Display(Name = "密码")]
        [Required(ErrorMessage = "密码是必须的")]
        public virtual string Md5Password
        {
            // This field and PasswordClearText are both required, so a valid instance must carry
            // the hashed and the plain password together.
            get;
            set;
        }

        /// <summary>
        /// 获取或设置密码.
        /// </summary>
        /// <value>密码.</value>
        [Display(Name = "密码")]
        [Required(ErrorMessage = "密码是必须的")]
        public virtual string PasswordClearText
        {
            // Compare on PasswordClearTextConfirm names this property as a string, so renaming it
            // means changing that string too.
            get;
            set;
        }

        /// <summary>
        /// 获取或设置确认密码.
        /// </summary>
        /// <value>确认密码.</value>
        [Display(Name = "确认密码")]
        [Required(ErrorMessage = "确认密码是必须的")]
        [Compare("PasswordClearText", ErrorMessage = "两次密码不一致")]
        public virtual string PasswordClearTextConfirm
        {
            // For example, "abc" and "abd" fail with the mismatch message, while two equal strings
            // pass.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the role ids.
        /// </summary>
        public string[] RoleIds
        {
            // No attributes, so null or an empty array passes validation.
            get; set;
        }
    }
}
