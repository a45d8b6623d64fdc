/*
 * The user entity, which also serves as the request principal and formats itself for event
 * messages. Two users compare equal by Username, and hash codes follow the same rule. The
 * anonymous user comes from a Lazy supplied through Initialize. The "DisplayName" and "EventTitle"
 * formats return Username, which the entity events use as titles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Principal;
using Newtonsoft.Json;
using Rhythm.Data;
using Rhythm.Membership;

namespace Rhythm
{
    [TypeDisplay(Name = "用户")]
    public class User : EntityBase<string>, IPrincipal, IFormattable
    {
        [Display(Name = "账号")]
        public virtual string Username { get; set; }

        [Display(Name = "姓名")]
        public virtual string Name { get; set; }

        public virtual Gender? Gender { get; set; }

        [Obsolete("Please use Md5Password instead")]
        [JsonIgnore]
        public virtual string DesPassword { get; set; }

        [JsonIgnore]
        public virtual string Md5Password { get; set; }

        public virtual string Nickname { get; set; }

        [Display(Name = "邮箱")]
        public virtual string Email { get; set; }

        public virtual string InvitationCode { get; set; }

        public virtual bool Disable { get; set; }

        /// <summary>
        /// Loose bag of extra per-user values; assigning the property replaces the whole
        /// dictionary.
        /// </summary>
        IDictionary attributes = new Dictionary<object, object>();
        public virtual IDictionary Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        static Lazy<User> anonymousProvider;
        static User anonymous;
        public static User Anonymous
        {
            get
            {
                // Caches the Lazy's value on first read. Initialize must have run before then,
                // because anonymousProvider is otherwise null.
                if (anonymous == null)
                    anonymous = anonymousProvider.Value;
                return anonymous;
            }
        }

        public static User Current
        {
            get { return WorkContext.Current.GetIgnoreNull<User>(); }
            set { WorkContext.Current.ServiceProvider.Set<User>(value); }
        }

        #region IPrincipal 成员
        IIdentity m_Identity;
        public virtual IIdentity Identity
        {
            get
            {
                // The UserIdentity is created on first access and reused afterwards.
                if (m_Identity == null)
                    m_Identity = new UserIdentity(this);
                return m_Identity;
            }
        }

        public virtual bool IsInRole(string role)
        {
            // No role name is ever reported as held.
            return false;
        }

        #endregion

        #region Equals

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj == this)
                return true;
            var objUser = obj as User;
            if (objUser == null)
                return false;

            return Equals(objUser);
        }

        /// <summary>
        /// Equals方法要求不与GetType绑定。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual bool Equals(User obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(obj, this))
                return true;

            // Only Username is compared, regardless of Id or runtime type. A PortalUser and a
            // ManagementUser with the same Username are equal, and so are two users whose
            // Usernames are both null.
            if (obj.Username != this.Username)
                return false;

            return true;
        }

        /// <summary>
        /// The hash uses Username, matching Equals, so equal users land in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            // A null Username hashes to 0, which keeps users that Equals treats as equal in the
            // same bucket.
            if (Username != null)
                return Username.GetHashCode();

            return 0;
        }

        #endregion

        /// <summary>
        /// 实体类型
        /// </summary>
        public virtual Type UserType { get; set; }

        public static void Initialize(Lazy<User> anonymousUser)
        {
            // Only stores the provider. Anonymous evaluates it on its first read and keeps that
            // cached user even if Initialize runs again.
            anonymousProvider = anonymousUser;
        }

        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            // A null format falls back to the base ToString. Any format other than the two names
            // below throws FormatException.
            if (format == null)
                return base.ToString();

            switch (format)
            {
                case "DisplayName":
                case "EventTitle":
                    return Username;
                default:
                    throw new FormatException(string.Format("The {0} format string is not supported.", format));
            }
        }
    }
}
