/*
 * Builds principal ids by prefixing a user or role id with "User:" or "Role:", so user and role
 * ids cannot collide. For example, user id "42" becomes "User:42".
 */
using System;

namespace Rhythm
{
    public static class PrincipalIdUtility
    {
        public static readonly string RolePrincipalIdPrefix = "Role:";

        public static readonly string UserPrincipalIdPrefix = "User:";

        public static string GetUserPrincipalId(string id)
        {
            // A null id is rejected, but an empty id still yields the bare prefix.
            if (id == null)
                throw new ArgumentNullException("userId");
            return UserPrincipalIdPrefix + id;
        }

        public static string GetRolePrincipalId(string id)
        {
            if (id == null)
                throw new ArgumentNullException("roleId");

            return RolePrincipalIdPrefix + id;
        }

        public static string PrincipalId(this User user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            return UserPrincipalIdPrefix + user.Id;
        }
    }
}
