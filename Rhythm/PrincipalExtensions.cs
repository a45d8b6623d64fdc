/*
 * Reads username and id by casting the principal to User. A null principal gives null, and a
 * principal of another type makes the cast throw.
 */
using System.Security.Principal;

namespace Rhythm
{
    public static class PrincipalExtensions
    {
        public static string Username(this IPrincipal pr)
        {
            return ((User)pr)?.Username;
        }
        public static string UserId(this IPrincipal pr)
        {
            return ((User)pr)?.Id;
        }
    }
}
