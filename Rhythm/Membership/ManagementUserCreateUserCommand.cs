using Rhythm.Data;

namespace Rhythm.Membership
{
    /// <summary>
    /// 表示用于创建用户命令.
    /// </summary>
    public class ManagementUserCreateUserCommand : CreateUserCommandBase<UserCreateData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref = "ManagementUserCreateUserCommand" /> class.
        /// </summary>
        public ManagementUserCreateUserCommand()
        {
        }
    }
}
