namespace Rhythm.Security.AccessControl {
    /// <summary>
    /// 定义权限检查器的代理，它与IAuthorizationHandler可以捆绑使用，也可以独立使用来代理一些更高级的处理过程。
    /// </summary>
    public interface IPermissionHandlerProxy<TResult>
    {
        /// <summary>
        /// Works from the context alone, with no resource type argument, so it can run apart from
        /// an IAuthorizationHandler.
        /// </summary>
        TResult Process(AuthorizationContext<TResult> context);
    }
}
