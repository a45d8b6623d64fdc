namespace Rhythm.Security.AccessControl {
    /// <summary>
    /// Contravariant in the constraint, so a handler written for a base resource type can serve
    /// derived resource types.
    /// </summary>
    public interface IAuthorizationHandler<in TResourceConstraint, TAuthorization> {
        TAuthorization Process<TResource>(AuthorizationContext<TAuthorization> context) where TResource : TResourceConstraint;
    }
}
