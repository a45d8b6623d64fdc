/*
 * Password-change event. All three password fields are required, the retyped value must equal
 * NewPassword, and all three are left out of JSON. Message identifies the affected User.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Rhythm
{
    public class UserChangePasswordEvent : Event
    {
        [Display(Name = "原密码"), JsonIgnore, Required]
        public string OldPassword { get; set; }

        [Display(Name = "新密码"), Required, JsonIgnore]
        public string NewPassword { get; set; }

        [Display(Name = "确认密码"), Required, Compare("NewPassword", ErrorMessage = "两次密码输入不一致"), JsonIgnore]
        public string RetypeNewPassword { get; set; }

        public string ReturnUrl { get; set; }

        public override string Message
        {
            get { return StringUtility.Format("用户 {0}({1}) 修改密码", User.Username(), User.UserId().ToStringInvariant()); }
        }

        public User User { get; set; }
    }
}
