/*
 * Context shortcuts for the current user, read with GetIgnoreNull<User>. The typed variants cast
 * to PortalUser or ManagementUser, so they throw InvalidCastException when the stored user is of
 * another subtype.
 */
using System;

namespace Rhythm
{
    public static partial class WorkContextExtensions
    {
        public static string PrincipalId(this IContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // PrincipalIdUtility.PrincipalId throws ArgumentNullException when the context holds
            // no user.
            return PrincipalIdUtility.PrincipalId(context.User());
        }

        public static User User(this IContext context)
        {
            return context.GetIgnoreNull<User>();
        }

        public static PortalUser PortalUser(this IContext context)
        {
            return (PortalUser)context.GetIgnoreNull<User>();
        }

        public static ManagementUser ManagementUser(this IContext context)
        {
            return (ManagementUser)context.GetIgnoreNull<User>();
        }
    }
}
