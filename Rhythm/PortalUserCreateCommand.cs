/*
 * Concrete user-creation command that takes UserCreateData as input and adds nothing to its base.
 */
using Rhythm.EventSourcing;
using Rhythm.Membership;

namespace Rhythm
{
    public class PortalUserCreateCommand : CreateUserCommandBase<UserCreateData>
    {
        public PortalUserCreateCommand()
        {

        }
    }
}
