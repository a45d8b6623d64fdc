/*
 * A user's display name is its Name rather than its Username, and a null user gives null.
 */
namespace Rhythm
{
    public static class UserExtensions
    {
        public static string GetDisplayName(this User user)
        {
            return user?.Name;
        }
    }
}
