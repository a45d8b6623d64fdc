namespace Rhythm.Security.AccessControl {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// 构建权限管理器。
    /// </summary>
    public interface IAccessControlManager {
        /// <summary>
        /// 打开或关闭内部缓存。
        /// </summary>
        bool CacheEnabled { get; set; }

        /// <summary>
        /// 获取或设置所有支持的操作类型。
        /// </summary>
        ConcurrentBag<IOperation> Operations { get; set; }

        /// <summary>
        /// 获取或设置所有支持的Rights类型。
        /// 键：Rights类型
        /// 值：此类型支持的操作构成的掩码值映射列表。
        /// </summary>
        ConcurrentDictionary<Type, RightsTypeSetting> RightsTypes { get; set; }

        /// <summary>
        /// 更新授权数据。
        /// </summary>
        void Update(IEnumerable<IGrouping<string, Permission>> collection);

        /// <summary>
        /// 异步更新授权数据。
        /// </summary>
        void UpdateAsync(Task<IEnumerable<IGrouping<string, Permission>>> task);

        /// <summary>
        /// 更新授权信息。
        /// </summary>
        /// <param name="identityId">标识当前主体的字符串id,如WindowsIdentity.Name,windows身份名称.</param>
        /// <param name="permissions">授权信息。</param>
        void Update(string identityId, PermissionSet permissions);

        /// <summary>
        /// 更新授权信息。
        /// </summary>
        /// <param name="identityId">标识当前主体的字符串id,如WindowsIdentity.Name,windows身份名称.</param>
        /// <param name="permissions">授权信息。</param>
        void Update(string identityId, IEnumerable<Permission> permissions);

        /// <summary>
        /// 查询某操作的权限。
        /// </summary>
        /// <param name="identityId">标记安全主体的id.</param>
        /// <param name="actionType">操作类型。</param>
        /// <param name="permission">操作权限对象。</param>
        bool TryGetPermission(string identityId, IOperation actionType, out Permission permission);

        /// <summary>
        /// 检查某主体是否具有对某操作的授权信息。
        /// </summary>
        /// <param name="identityId">标记安全主体的id.</param>
        /// <param name="actionType">操作类型。</param>
        /// <returns>返回布尔值，指示是否具有权限。</returns>
        bool ContainsPermission(string identityId, IOperation actionType);

        /// <summary>
        /// 获取指定主体具有的所有权限信息。
        /// </summary>
        /// <param name="identityId">要查询的主体的uid。</param>
        /// <param name="ps">返回的权限集合。</param>
        /// <returns>指示是否获得了权限集合。</returns>
        bool TryGetPermissionSet(string identityId, out PermissionSet ps);

        /// <summary>
        /// 注册一个操作类型。
        /// </summary>
        void RegisterOperation(IOperation op);

        /// <summary>
        /// 动态注册一个新的RightsType。
        /// </summary>
        void RegisterRightsTypes<TRights>(RightsTypeSetting setting);

        /// <summary>
        /// 动态注册一个新的RightsType。
        /// </summary>
        void RegisterRightsTypes(RightsTypeSetting setting);
    }
    /// <summary>
    /// Adds handler registration and permission checks whose result type is TResult, such as
    /// feature or data authorization.
    /// </summary>
    public interface IAccessControlManager<TResult>: IAccessControlManager
    {
        /// <summary>
        /// 动态注册一个新的校验器.
        /// </summary>
        void RegisterHandler<TResourceConstraint>(IAuthorizationHandler<TResourceConstraint, TResult> handler);
        /// <summary>
        /// Gets the authorization manager built for one identity; false when that identity has no
        /// manager.
        /// </summary>
        bool TryGetManager(string identityId, out AuthorizationManager<TResult> permissionChecker);

        /// <summary>
        /// 检查是否具有执行某操作的权限。
        /// </summary>
        /// <param name="actionDef">操作对象。</param>
        TResult Process(string identityId, IOperation actionDef, object state);
        /// <summary>
        /// 检查是否具有对资源执行某操作的权限。
        /// </summary>
        /// <typeparam name="TResource">资源类型。</typeparam>
        /// <param name="actionDef">操作对象。</param>
        TResult Process<TResource>(string identityId, IOperation<TResource> actionDef, object state);
    }
}
