/*
 * Sign-in commands that produce a User. The by-account variant takes account, password,
 * persistence flag and return URL. The direct variant has no specific input and can be built from
 * an existing event. Both share a base whose Message logs who signed in.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Rhythm.EventSourcing;

namespace Rhythm
{
    public class ByAccountUserSignInCommand : UserSignInCommandBase<ByAccountUserSignInData>
    {
        public ByAccountUserSignInCommand()
        {

        }
    }

	public class ByAccountUserSignInData
	{
		[Required(ErrorMessage = "账号不能为空")]
		public string Account { get; set; }

		/// <summary>
		/// Required but kept out of JSON, so the password is not written out with the command.
		/// </summary>
		[JsonIgnore]
		[Display(Name = "密码"), Required(ErrorMessage = "密码不能为空")]
		public string Password { get; set; }

		public bool IsPersistent { get; set; }

		public string ReturnUrl { get; set; }
	}

    public class ByDirectUserSignInCommand : UserSignInCommandBase<object>
    {
        public ByDirectUserSignInCommand()
        {

        }

        public ByDirectUserSignInCommand(Event @event) : base(@event)
        {
        }
    }

    [TypeDisplay(Name ="用户登录")]
    public class UserSignInCommandBase<TInput> : Command<TInput, User>
    {
        public UserSignInCommandBase() { }
        public UserSignInCommandBase(Event @event) : base(@event) { }
        public override string Message
        {
            get {
                User user = Output;
                // When no User has been produced, the message names null instead of reading fields
                // from Output.
                if (user == null)
                    return StringUtility.Format("用户 null 登录");

                return StringUtility.Format("用户 {0}({1}) 登录", user.Username(), user.UserId().ToStringInvariant());
            }
        }
    }
}
