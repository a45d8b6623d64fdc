/*
 * Sign-up by email, nickname and password, built on the user-creation command. Only the log
 * Message differs from the base: it falls back to a plain text when no user has been produced yet.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Rhythm
{
    public class ByAccountUserSignUpCommand : UserSignUpCommandBase<ByAccountUserSignUpData>
    {
        public ByAccountUserSignUpCommand()
        {

        }
    }

    public class ByAccountUserSignUpData
    {
        [Required(ErrorMessage = "请输入邮箱"),RegularExpression(@"([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+", ErrorMessage = "输入的不是有效的邮件地址格式")]
        public string Email { get; set; }

        [Required(ErrorMessage = "请输入昵称"), StringLength(8, ErrorMessage = "长度8个字符以内")]
        public string Name { get; set; }

        [Required(ErrorMessage = "请输入密码"), Display(Name = "密码"), JsonIgnore]
        public string Password { get; set; }
    }

    [TypeDisplay(Name ="用户注册")]
    public class UserSignUpCommandBase<TInput> : CreateUserCommandBase<TInput>
    {
        public UserSignUpCommandBase() { }
        public UserSignUpCommandBase(Event @event) : base(@event) { }
        public override string Message
        {
            get { return Output == null ? "用户注册" : StringUtility.Format("用户 {0}({1}) 注册", Output.Username(), Output.UserId().ToStringInvariant()); }
        }
    }
}
