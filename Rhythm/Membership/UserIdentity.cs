using System;
using System.Security.Principal;

namespace Rhythm.Membership
{
    /// <summary>
    /// A user identity.
    /// </summary>
    public class UserIdentity : IIdentity
    {
        private string authenticationType;
        private bool userIsAuthenticated;
        private User user;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserIdentity"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        public UserIdentity(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            this.user = user;
            // Worked out once, at construction. Later changes to the user or to User.Anonymous do
            // not affect it.
            this.userIsAuthenticated = !IsAnonymousUser(user);
            // Always empty: this identity never reports an authentication scheme.
            this.authenticationType = "";
        }

        /// <summary>
        /// Gets the type of authentication used.
        /// </summary>
        /// <returns>The type of authentication used to identify the user.</returns>
        public string AuthenticationType
        {
            get
            {
                return this.authenticationType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has been authenticated.
        /// </summary>
        /// <returns>true if the user was authenticated; otherwise, false.</returns>
        public bool IsAuthenticated
        {
            get
            {
                return this.userIsAuthenticated;
            }
        }

        /// <summary>
        /// Gets the name of the current user.
        /// </summary>
        /// <returns>The name of the user on whose behalf the code is running.</returns>
        public string Name
        {
            get
            {
                return this.user.Username;
            }
        }

        private static bool IsAnonymousUser(User user)
        {
            if (user == null)
            {
                return true;
            }
            else if (user.Username == "anonymous")
            {
                return true;
            }
            else
            {
                User anon = User.Anonymous;
                // If no anonymous user is defined, every other user counts as authenticated.
                if (anon == null)
                {
                    return false;
                }

                return user.Equals(anon);
            }
        }
    }
}
