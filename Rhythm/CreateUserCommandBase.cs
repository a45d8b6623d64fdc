/*
 * Base command for creating a User from TInput. Its log Message reads the username and id from
 * Output, so the message is only meaningful once the command has produced the user.
 */
using System.ComponentModel.DataAnnotations;
using Rhythm.EventSourcing;

namespace Rhythm
{
    [TypeDisplay(Name = "用户新增")]
    public class CreateUserCommandBase<TInput> : CreateObjectCommand<TInput, User>
    {
        public CreateUserCommandBase() { }
        public CreateUserCommandBase(Event @event) : base(@event) { }

        public string ReturnUrl { get; set; }

        public override string Message
        {
            get { return StringUtility.Format("用户 {0}({1}) 新增", Output.Username(), Output.UserId().ToStringInvariant()); }
        }
    }
}
