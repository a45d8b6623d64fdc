using System;

namespace Rhythm.Security.AccessControl
{
    /// <summary>
    /// Access control manager extensions.
    /// </summary>
    public static class AccessControlUtility
    {
        /// <summary>
        /// Callback set through SetReload. It stays null until one is registered, and Reload does
        /// nothing until then.
        /// </summary>
        private static Action _reload;

        #region Create
        /// <summary>
        /// 创建一个 <see cref="FeatureAuthorizationHelper"/> .
        /// </summary>
        /// <param name="accessControl">The access control manager.</param>
        /// <param name="user">The user.</param>
        /// <returns>A new <see cref="FeatureAuthorizationHelper"/> .</returns>
        public static FeatureAuthorizationHelper CreateUserFeatureAuthorizationHelper(this AccessControlManager<FeatureAuthorization> accessControl, User user)
        {
            var id = user.PrincipalId();
            return CreateUserFeatureAuthorizationHelper(accessControl, id);
        }

        /// <summary>
        /// 创建一个具有过滤特性的 <see cref="FeatureAuthorizationHelper"/> .
        /// </summary>
        /// <param name="accessControl">The access control manager.</param>
        /// <param name="identityId">The identity id.</param>
        /// <returns>A new <see cref="FeatureAuthorizationHelper"/> .</returns>
        public static FeatureAuthorizationHelper CreateUserFeatureAuthorizationHelper(AccessControlManager<FeatureAuthorization> accessControl, string identityId)
        {
            // This overload passes autoUpdate false, so the helper is never subscribed to
            // permission updates. Only the three-argument call defaults to true.
            return CreateUserFeatureAuthorizationHelper(accessControl, identityId, autoUpdate: false);
        }

        /// <summary>
        /// 创建一个具有过滤特性的 <see cref="FeatureAuthorizationHelper"/> .
        /// </summary>
        /// <param name="accessControl">The access control manager.</param>
        /// <param name="identityId">The identity id.</param>
        /// <param name="autoUpdate">if set to <c>true</c> [auto update].</param>
        /// <returns>A new <see cref="FeatureAuthorizationHelper"/> .</returns>
        public static FeatureAuthorizationHelper CreateUserFeatureAuthorizationHelper(AccessControlManager<FeatureAuthorization> accessControl, string identityId, bool autoUpdate = true)
        {
            var helper = new FeatureAuthorizationHelper(GetMgrs(accessControl, identityId));
            if (autoUpdate)
            {
                BindUpdate(accessControl, identityId, helper);
            }

            return helper;
        }

        private static void BindUpdate(AccessControlManager<FeatureAuthorization> accessControl, string identityId, FeatureAuthorizationHelper helper)
        {
            // The handler keeps the helper alive for as long as the manager lives, and nothing
            // here ever unsubscribes it. Each auto-updating helper adds one more subscription.
            accessControl.PermissionUpdate += (e, s) =>
            {
                var list = GetMgrs(accessControl, identityId);
                helper.Update(list);
            };
        }

        /// <summary>
        /// Looks up the role-derived manager (key "Ref-" + id) and the identity's own manager. When
        /// both exist, roles come first, then the user.
        /// </summary>
        private static AuthorizationManager<FeatureAuthorization>[] GetMgrs(AccessControlManager<FeatureAuthorization> accessControl, string identityId)
        {
            AuthorizationManager<FeatureAuthorization> rolesMgr;
            AuthorizationManager<FeatureAuthorization> userMgr = null;
            accessControl.TryGetManager(Ref(identityId), out rolesMgr);
            accessControl.TryGetManager(identityId, out userMgr);
            // Returns null when neither manager exists, so the helper is then built with a null
            // array.
            if (rolesMgr != null || userMgr != null)
            {
                if (rolesMgr != null)
                {
                    if (userMgr != null)
                    {
                        return new[] { rolesMgr, userMgr };
                    }

                    return new[] { rolesMgr };
                }

                return new[] { userMgr };
            }

            return null;
        }

        #endregion

        /// <summary>
        /// 转换为针对一个用户权限的标识.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>权限标识.</returns>
        public static string UserIdentityId(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Example: a user with Id 5 gives "User:5".
            return "User:" + user.Id;
        }

        /// <summary>
        /// 转换为针对一个用户权限的标识.
        /// </summary>
        /// <param name="identityId">The identity id.</param>
        /// <returns>权限标识.</returns>
        public static string UserIdentityId(string identityId)
        {
            if (identityId == null)
            {
                throw new ArgumentNullException("identityId");
            }

            return "User:" + identityId;
        }

        /// <summary>
        /// 转换为针对一个身份授权用户权限的标识.
        /// </summary>
        /// <param name="identityId">The identity id.</param>
        /// <returns>权限标识.</returns>
        public static string Ref(string identityId)
        {
            if (identityId == null)
            {
                throw new ArgumentNullException("identityId");
            }

            // Example: identity "User:5" gives "Ref-User:5", the key used by GetMgrs for
            // role-derived permissions.
            return "Ref-" + identityId;
        }

        /// <summary>
        /// 请求重新载入访问控制管理器.
        /// </summary>
        public static void Reload()
        {
            // The callback is copied to a local first, so a concurrent SetReload(null) cannot null
            // it between the check and the call.
            var reload = _reload;
            if (reload != null)
            {
                reload();
            }
        }

        /// <summary>
        /// 设置载入访问控制管理器的回调.
        /// </summary>
        /// <param name="reload">载入访问控制管理器的回调.</param>
        public static void SetReload(Action reload)
        {
            _reload = reload;
        }
    }
}
